/*
 * Shows the beach activity's energy count in a property view. When no energy is left, it shows the
 * countdown until energy recovers instead. It redraws whenever either of the two bound model
 * properties changes. Clicking it opens the buy-energy popup, but only while the activity is
 * Started.
 */
using UnityEngine;
using UnityEngine.UI;

using MTUnity;
using MTUnity.Utils;

public class BeachActivityEnergyPropertyView : EnergyPropertyBaseView
{
    protected override void Awake()
    {
        base.Awake();

        ModelBinder.BindProp("BeachActivity.energyCount", OnEnergyCountChanged);
        // These keys must match exactly the strings the model publishes.
        // BeachActivityUserModel.energyLeft raises "BeachActivity.energyCount".
        ModelBinder.BindProp("BeachActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);

        UpdateView();
    }

    public override void UpdateView()
    {
        BeachActivityUserModel model = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);
        if (model == null)
        {
            label.text = "0";
            return;
        }

        int count = model.energyLeft;
        // Delay entries whose Check fails are still pending, so their amounts are taken off the
        // count. For example, energyLeft 3 with one pending entry of 2 shows 1.
        foreach (PropertyViewDelayInfo<EnergyStruct> delayInfo in DelayInfo)
        {
            if (!delayInfo.Check())
            {
                count -= delayInfo.Value.num;
            }
        }

        if (count > 0)
        {
            label.text = count.ToString();
        }
        else
        {
            // The wait is the recovery interval minus the time elapsed from the recovery start to
            // the last refresh. With an interval of 600 and 450 elapsed, the label shows 150
            // seconds. A negative result is clamped to 0.
            int secondsToWait = BeachActivityConfig.Current.energyRecoverSec - (int)(model.lastRefreshTime - model.energyRecoverStartTime);
            if (secondsToWait < 0)
            {
                secondsToWait = 0;
            }
            label.text = UserInfo.FormatUnlimitedTime(secondsToWait);
        }
    }

    private void OnEnergyCountChanged(object changeValue)
    {
        UpdateView();
    }

    private void OnEnergyRecoverSecChanged(object changeValue)
    {
        UpdateView();
    }

    public override void OnClick()
    {
        ActivityStatus status = Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.Summer_Event_A);
        if (status == ActivityStatus.Started)
        {
            PopupPanelManager.Current.ShowBeachActivityBuyEnergyUI();
        }
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp("BeachActivity.energyCount", OnEnergyCountChanged);
        ModelBinder.UnbindProp("BeachActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);
    }
}
