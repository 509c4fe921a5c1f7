/// <summary>
/// A cell's obstacle.
/// </summary>
public class ObstacleConfig
{
    public ObstacleType type;
}
