using UnityEngine;

/// <summary>
/// Frame-rate recording for performance analytics, which is outside this project: starting a
/// record only logs it.
/// </summary>
public class FPSHelper
{
    private static FPSHelper _instance;
    public static FPSHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FPSHelper();
            }
            return _instance;
        }
    }

    public void StartEventRecord(string eventName)
    {
        Debug.Log("FPSHelper.StartEventRecord(" + eventName + ")");
    }
}
