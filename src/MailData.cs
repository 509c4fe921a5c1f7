/// <summary>
/// One mail in the mail box. Local mails are made by the game itself (activity ends, version
/// updates); their id names the mail.
/// </summary>
public class MailData
{
    public string id;
    public bool isLocal;
    public long receiveTime;
    public bool isRead;

    public MailData(string id, bool isLocal, long receiveTime)
    {
        this.id = id;
        this.isLocal = isLocal;
        this.receiveTime = receiveTime;
    }
}
