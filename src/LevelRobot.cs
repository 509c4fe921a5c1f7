/// <summary>
/// Plays levels by itself for testing. It never runs here.
/// </summary>
public class LevelRobot
{
    private static LevelRobot _instance;
    public static LevelRobot Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelRobot();
            }
            return _instance;
        }
    }

    public bool simNextLevel = false;

    public static bool IsSimulating()
    {
        return false;
    }
}
