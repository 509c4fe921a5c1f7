/// <summary>
/// Holds the persisted progress shared by every activity: timing, close state and cutscene flags.
/// DeserializeFromJson keeps the JSON object it was given. SerializeToJson writes the fields back
/// into that same object, or into a new dictionary, and returns it, so extra keys in that object
/// travel along. A null input to DeserializeFromJson resets every field.
/// </summary>
public abstract class ActivityUserModel
{
    /// <summary>
    /// The JSON object last loaded or created. Subclasses have no access to it and add their own
    /// keys through overrides.
    /// </summary>
    private MTUnity.Utils.MTJSONObject _data;
    public long startTime = 0;
    public double timeLeft = 0;
    public long lastRefreshTime = 0;

    public bool isClosed = false;
    public bool isCompleted = false;
    public bool isOpenCutsceneTriggered = false;
    public bool isOpenCutsceneFinished = false;
    public bool isCloseCutsceneFinished = false;

    public bool hasSentMail = false;    // Mailbox
    /// <summary>
    /// 初始化数据
    /// </summary>
    public virtual void Reset()
    {
        // Starts a new empty dictionary instead of clearing the old one, so an object already
        // handed out keeps its contents.
        _data = MTUnity.Utils.MTJSONObject.CreateDict();
        startTime = 0;
        timeLeft = 0;
        lastRefreshTime = 0;
        isClosed = false;
        isCompleted = false;
        isOpenCutsceneTriggered = false;
        isOpenCutsceneFinished = false;
        isCloseCutsceneFinished = false;
        hasSentMail = false;
    }

    /// <summary>
    /// 序列化数据到json
    /// </summary>
    /// <returns></returns>
    public virtual MTUnity.Utils.MTJSONObject SerializeToJson()
    {
        if (_data == null)
            _data = MTUnity.Utils.MTJSONObject.CreateDict();
        // Returns the stored object itself, so the caller and this model share one instance.
        MTUnity.Utils.MTJSONObject jsonData = _data;
        jsonData.Add("startTime", startTime);
        jsonData.Add("timeLeft", timeLeft);
        jsonData.Add("lastRefreshTime", lastRefreshTime);
        jsonData.Add("isClosed", isClosed);
        jsonData.Add("isCompleted", isCompleted);
        jsonData.Add("isOpenCutsceneTriggered", isOpenCutsceneTriggered);
        jsonData.Add("isOpenCutsceneFinished", isOpenCutsceneFinished);
        jsonData.Add("isCloseCutsceneFinished", isCloseCutsceneFinished);
        jsonData.Add("hasSentMail", hasSentMail);

        return jsonData;
    }

    /// <summary>
    /// 反序列化数据
    /// </summary>
    /// <param name="data"></param>
    public virtual void DeserializeFromJson(MTUnity.Utils.MTJSONObject data)
    {
        // Missing keys fall back to 0 or false, so partial saved data still loads.
        if (data != null)
        {
            _data = data;
            startTime = data.GetLong("startTime", 0);
            timeLeft = data.GetDouble("timeLeft", 0);
            lastRefreshTime = data.GetLong("lastRefreshTime", 0);
            isClosed = data.GetBool("isClosed", false);
            isCompleted = data.GetBool("isCompleted", false);
            isOpenCutsceneTriggered = data.GetBool("isOpenCutsceneTriggered", false);
            isOpenCutsceneFinished = data.GetBool("isOpenCutsceneFinished", false);
            isCloseCutsceneFinished = data.GetBool("isCloseCutsceneFinished", false);
            hasSentMail = data.GetBool("hasSentMail", false);
        }
        else
            Reset();
    }

}
