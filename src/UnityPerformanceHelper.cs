/*
 * Keeps one persistent component that listens to Unity's log stream and turns new errors and
 * exceptions into crash reports. Awake enforces a single instance that survives scene loads, and
 * OnEnable and OnDisable add and remove the log handler. The handler derives an error type, a
 * class part and a method name from the message and the first stack frame, sends them with the
 * full text to Tracker, and in cheat builds also shows that text in an ErrorBox.
 */
using UnityEngine;

public class UnityPerformanceHelper : MonoBehaviour
{
    public string UPID;

    static UnityPerformanceHelper _unityPerformanceHelper = null;

    private string _lastLogCondition = null;
    private string _lastLogStackTrace = null;
    private readonly char[] typeEndChars = { ':', '\n', ' ', '\r' };
    private readonly char[] methodEndChars = { ' ', '\n', '(', '\r' };

    //Awake is always called before any Start functions
    void Awake()
    {
        //If instance already exists and it's not this, destroy this
        if (_unityPerformanceHelper != null && _unityPerformanceHelper != this)
        {
            Destroy(gameObject);
            return;
        }

        _unityPerformanceHelper = this; //Set _instance to this.

        // Keeps the helper, and with it the log subscription, alive across scene changes.
        DontDestroyOnLoad(gameObject);

        Init();
    }

    void Init()
    {

    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled or destroyed helper stops receiving
        // log callbacks.
        Application.logMessageReceived += OnLogMessageReceived;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= OnLogMessageReceived;
    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            // Messages lacking text or a trace are not reported and leave the remembered last
            // report unchanged.
            if (string.IsNullOrEmpty(condition) || string.IsNullOrEmpty(stackTrace))
            {
                return;
            }
            // Only the last report is remembered, with its trace as received, so repeats in a row
            // are sent once, but A, B, A sends all three.
            string logStackTrace = stackTrace;
            if (condition != _lastLogCondition || stackTrace != _lastLogStackTrace)
            {
                // condition: type: message
                // stackTrace: method \n at file:line
                string errorType = "null";
                string fileName = "null";
                string methodName = "null";

                int charIndex = -1;
                int spaceIndex = -1;

                if (type == LogType.Error)
                {
                    errorType = "Error";
                }
                else if (type == LogType.Exception)
                {
                    // Exception messages start with the type: 'NullReferenceException: Object
                    // reference...' gives 'NullReferenceException'; with no colon, space or line
                    // break the type is 'Exception'.
                    charIndex = condition.IndexOfAny(typeEndChars);
                    if (charIndex != -1)
                    {
                        errorType = condition.Substring(0, charIndex);
                    }
                    else
                    {
                        errorType = "Exception";
                    }
                }

                if (type == LogType.Error)
                {
                    // Drops the first line when it is the Debug.LogError frame, so the caller's
                    // frame is parsed; with no line break IndexOf gives -1, plus 1 makes 0, and
                    // the trace stays whole.
                    if (stackTrace.StartsWith("UnityEngine.Debug:LogError"))
                    {
                        charIndex = stackTrace.IndexOf('\n') + 1;
                        // The report text below uses this trimmed trace, while logStackTrace keeps
                        // the received one for the repeat check.
                        stackTrace = stackTrace.Substring(charIndex);
                    }
                    spaceIndex = stackTrace.IndexOfAny(methodEndChars);
                    if (spaceIndex != -1)
                    {
                        // Example frame 'GameManager:Update ()': the space is at 18 and the last
                        // ':' before it at 11, giving 'GameManager' and 'Update'.
                        charIndex = stackTrace.LastIndexOf(':', spaceIndex);
                        if (charIndex != -1)
                        {
                            fileName = stackTrace.Substring(0, charIndex);
                            methodName = stackTrace.Substring(charIndex + 1, spaceIndex - charIndex - 1);
                        }
                    }
                }
                else
                {
                    spaceIndex = stackTrace.IndexOfAny(methodEndChars);
                    if (spaceIndex != -1)
                    {
                        // Exception frames split at '.' instead: 'Player.Move (x)' gives 'Player'
                        // and 'Move'; without a delimiter or separator both stay 'null'.
                        charIndex = stackTrace.LastIndexOf('.', spaceIndex);
                        if (charIndex != -1)
                        {
                            fileName = stackTrace.Substring(0, charIndex);
                            methodName = stackTrace.Substring(charIndex + 1, spaceIndex - charIndex - 1);
                        }
                    }
                }

                string extension = condition + "\n" + stackTrace;
                Tracker.Instance.TrackCrashReport(errorType, fileName, methodName, extension);

                // Show Error Box
                if (MTUnity.Singleton<GameManager>.Instance.IsCheat)
                {
                    // Instantiating the prefab runs its ErrorBox.Awake, which sets
                    // ErrorBox.current before Show is called below.
                    if (ErrorBox.current == null)
                    {
                        GameObject prefab = Resources.Load<GameObject>("ErrorBox");
                        GameObject.Instantiate(prefab);
                    }
                    
                    ErrorBox.current.Show(extension);
                }

                // Updated only after a report is sent, so filtered messages never affect repeat
                // detection.
                _lastLogCondition = condition;
                _lastLogStackTrace = logStackTrace;
            }
        }
    }
}
