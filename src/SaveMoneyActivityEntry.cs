using UnityEngine;
using UnityEngine.UI;
using MTUnity;

/// <summary>
/// Map countdown entry of the piggy bank. Its icon follows how full the pot is. Instance points at
/// the most recently awakened entry.
/// </summary>
public class SaveMoneyActivityEntry : ActivityEntry
{
    public static SaveMoneyActivityEntry Instance { get; private set; }

    public Text timeLabel;
    public Image icon;

    private string _iconPath;
    private double _lastTimeLeft;

    protected override void Awake()
    {
        base.Awake();

        Instance = this;

        this.UpdateView();
    }

    public void UpdateView()
    {
        SaveMoneyActivityController controller = Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney);
        if (controller == null)
        {
            return;
        }

        if (controller.IsResReady)
        {
            // Below the minimum, between minimum and full, and full each have their own icon.
            string iconPath = SaveMoneyActivityController.ICON_PATH_1;
            SaveMoneyState state = controller.GetSaveMoneyState();
            if (state == SaveMoneyState.Full)
            {
                iconPath = SaveMoneyActivityController.ICON_PATH_3;
            }
            else if (state == SaveMoneyState.ReceiveMininumButNotFull)
            {
                iconPath = SaveMoneyActivityController.ICON_PATH_2;
            }
            if (iconPath != _iconPath)
            {
                icon.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(iconPath);
                _iconPath = iconPath;
            }
        }

        // Until the icon is loaded, the entry stays hidden even if the activity wants it shown.
        if (Singleton<ActivityManager>.Instance.GetIsShowMapEntry(GetActivityType()) && icon.sprite != null)
        {
            Show();
        }
        else
        {
            Hide(false);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.DailyEvent_SaveMoney) == ActivityStatus.Started)
        {
            ActivityUserModel userModel = Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.DailyEvent_SaveMoney);
            if (userModel != null && _lastTimeLeft != userModel.timeLeft)
            {
                timeLabel.text = UserInfo.FormatUnlimitedTime((int)userModel.timeLeft);
                _lastTimeLeft = userModel.timeLeft;
            }
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        PopupPanelManager.Current.ShowSaveMoneyActivityBox(false);
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_SaveMoney;
    }
}
