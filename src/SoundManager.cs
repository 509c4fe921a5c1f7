/// <summary>
/// Music and sound effects. There is no audio here, so every call does nothing.
/// </summary>
public class SoundManager
{
    private static SoundManager _instance;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SoundManager();
            }
            return _instance;
        }
    }

    public void MapLevelButtonOn()
    {
    }

    public void OpenDailyChest()
    {
    }

    public void OpenGiftBox()
    {
    }

    public void PlayIceCreanDrop()
    {
    }

    public void PlayIceCreanRewardFlyIn()
    {
    }

    public void PlayMapBGM(MapType mapType)
    {
    }

    public void PlaySocialBGM()
    {
    }

    public void PopupWindowDown()
    {
    }

    public void PopupWindowUp()
    {
    }

    public void StopBGMusic()
    {
    }
}
