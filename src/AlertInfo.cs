/// <summary>
/// What an alert box shows.
/// </summary>
public class AlertInfo
{
    public string content = string.Empty;
}
