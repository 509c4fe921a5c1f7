/// <summary>
/// Counts kept while a level is played, read by the activities when the level ends.
/// </summary>
public class LevelLog
{
    public int bombGenerateCountForEventC = 0;
    public int redElementCountForCarEvent = 0;
}
