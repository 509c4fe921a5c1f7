/*
 * Presents a video tutorial for the current level: the content slides down from above, plays a
 * video from the URL passed as popup data, and slides back up when the player continues. The
 * continue button is held disabled by a countdown in Update. That countdown is cancelled when the
 * video reports an error, or when the beach activity records that this level's tutorial was
 * already shown. Finishing the slide-up hides the panel and starts the level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using MTUnity.Actions;
using MTUnity;

public class ObstaclesIntroducePanel : PopupPanel
{
    [SerializeField]
    private Button _continueButton;
    [SerializeField]
    private VideoPlayer _videoPlayer;
    private bool _videoPlaying = false;
    private CurveTemplate _slideDown;
    private CurveTemplate _slideUp;

    private float _extraY;
    /// <summary>
    /// Seconds left before continue unlocks; zero or less means there is no countdown.
    /// </summary>
    private double _vidioLength;
    private string _trackType = "0";
    private LevelVideoTutorialConfig.Item _itemConfig = null;

    [SerializeField]
    private UITextLanguage _des;

    protected override void PlayShowEffectSound()
    {
        SoundManager.Instance.PopupWindowDown();
    }

    protected override void PlayHideEffectSound()
    {
      
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _continueButton.interactable = false;

        // The slide distance grows with the camera size: an orthographic size of 5 gives 5 * 100 +
        // 580 = 1080.
        _extraY = Camera.main.orthographicSize * 100f + 580f;
        _slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        _slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");

        _slideDown.info.delay = 0;
        _slideDown.info.duration = 0.85f;
        _slideUp.info.duration = 0.5f;

        _slideDown.info.distanceY = _extraY;
        _slideUp.info.distanceY = _extraY;

        _slideDown.target = this.mainContent;
        _slideUp.target = this.mainContent;

        // This value is positive so that Update keeps the button locked during the slide-down; the
        // real duration is set when the slide ends.
        _vidioLength = 8;
        _videoPlayer.errorReceived += (source, message) =>
        {
            _continueButton.interactable = true;
            _vidioLength = 0;
        };
        _videoPlayer.source = VideoSource.Url;
        _videoPlayer.url = _popupPanelAnimInfo.data as string;

        _slideDown.isExecute = true;

        _itemConfig = LevelVideoTutorialConfig.Current.GetItem(MTUnity.Singleton<GameManager>.Instance.CurrLevelStatus.Level);
        _trackType = "0";
        BeachActivityController controller = MTUnity.Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.Summer_Event_A, false);
        if (controller != null)
        {
            BeachActivityUserModel userModel = controller.GetUserModel() as BeachActivityUserModel;
            // The level is recorded on first showing; a repeat on the same level unlocks continue
            // at once and reports track type "1".
            if (userModel.lastLevelShowVideoTutorial != MTUnity.Singleton<GameManager>.Instance.CurrLevelStatus.Level)
            {
                userModel.lastLevelShowVideoTutorial = MTUnity.Singleton<GameManager>.Instance.CurrLevelStatus.Level;
            }
            else
            {
                _continueButton.interactable = true;
                _trackType = "1";
                _vidioLength = 0;
            }
        }
        Tracker.Instance.TrackBeachGuide(_itemConfig.id.ToString(), "0", _trackType);
        _videoPlayer.Prepare();
        _slideDown.endCallBack = () =>
        {
            _videoPlayer.Play();
            this._videoPlaying = true;
            // The value stays zero if an error or a repeat already cancelled the countdown.
            // Otherwise the countdown restarts from the configured forced show time, so 5 unlocks
            // continue 5 seconds after the slide-down ends.
            if (_vidioLength > 0)
            {
                _vidioLength = _itemConfig.videoForceShowTime;
            }
        };
        _slideUp.endCallBack = () =>
        {
            PopupPanelManager.Current.HideObstaclesIntroducePanel(this);
            LevelController.Current.LevelDoStart();
        };
        _des.langKey = _itemConfig.descriptionKey;
        _des.Refresh();
    }

    protected override void Awake ()
	{
        base.Awake();
	}

    public void OnContinue()
    {
        // The button is disabled first so a second press, or Escape, cannot start the slide-up
        // twice.
        _continueButton.interactable = false;
        RunMoveOutAction();
        if(_itemConfig != null)
        {
            Tracker.Instance.TrackBeachGuide(_itemConfig.id.ToString(), "1", _trackType);
        }
    }


    private void RunMoveOutAction()
    {
        SoundManager.Instance.PopupWindowUp();
        LevelController.Current.OnLevelPreviewMoveOut();
        this.ForceToMakeOverLayFade();
        _slideUp.isExecute = true;
    }

    private void ForceToMakeOverLayFade()
    {
        // Sets the overlay shade fully transparent as the slide-up begins.
        _uiBoxOverlayInfo.alphaValue = 0f;
        UIBoxOverlay.StaticUpdateView();
    }

    public override bool CanEscape()
    {
        if (! base.CanEscape()) return false;
        // Escape is ignored while continue is locked, so it cannot skip the forced viewing time.
        if (! this._continueButton.interactable) return false;
        OnContinue();
        return true;
    }

    private void Update()
    {
        // Once the countdown reaches zero, Update returns early and stops touching the button.
        if (_vidioLength <= 0) return;
        _vidioLength -= Time.deltaTime;
        if (_vidioLength <= 0) {
            _continueButton.interactable = true;
        }
        else {
            _continueButton.interactable = false;
        }
    }
}
