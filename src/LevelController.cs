using UnityEngine;

/// <summary>
/// Runs a level in the level scene. Level play is outside this project: Current stays null unless
/// a level object exists, and its steps only log.
/// </summary>
public class LevelController : MonoBehaviour
{
    private static LevelController _current;
    public static LevelController Current
    {
        get { return _current; }
    }

    private readonly RewardPanelController _rewardPanelCtrl = new RewardPanelController();
    public RewardPanelController RewardPanelCtrl
    {
        get { return _rewardPanelCtrl; }
    }

    private readonly LevelLog _levelLog = new LevelLog();
    public LevelLog levelLog
    {
        get { return _levelLog; }
    }

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void LevelDoStart()
    {
        Debug.Log("LevelController: level start");
    }

    public void OnLevelPreviewMoveOut()
    {
        Debug.Log("LevelController: level preview moved out");
    }

    public void OnMorePropBuyBoxHide()
    {
        Debug.Log("LevelController: more prop buy box hidden");
    }
}
