/*
 * Team selection popup. Five car buttons route into OnCarSelected, which moves the tick, enables
 * Join and counts selections in the model. Join closes the panel; if a car was picked, it stores
 * period 1 and the car id, raises the period-changed event and tracks the choice. It then opens
 * the start race panel in every case.
 */
using MTUnity.Actions;
using MTUnity.UI;
using UnityEngine;
using UnityEngine.UI;

public class ToyCarRacingActivitySelectTeamUI : PopupPanel
{
    public GameObject[] ticks;

    public HighLightButtonBak joinBtn;

    /// <summary>
    /// 0 means no car picked yet; car ids run from 1 to 5.
    /// </summary>
    private int _selectedCarId = 0;

    private ToyCarRacingActivityUserModel _userModel;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _userModel = MTUnity.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        if (_userModel == null || _userModel.isClosed)
        {
            this.ClosePanel();
            return;
        }

        // First argument "0" tracks the opening; OnJoinBtnClicked sends "1" for the confirmed
        // choice.
        Tracker.Instance.TrackToyCarSelectCar("0", _userModel.carId.ToString(), _userModel.teamSelectCount.ToString(), MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
    }

    public void OnJoinBtnClicked()
    {
        this.ClosePanel();

        var userModel = MTUnity.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);

        // With no selection the model keeps its period and car, but the start race panel still
        // opens.
        if (_selectedCarId > 0)
        {
            userModel.period = 1;
            userModel.carId = _selectedCarId;

            MTUnity.EventManager.ExecuteEvent("ToyCarRacingActivityController.EVT_PERIOD_CHANGED");

            Tracker.Instance.TrackToyCarSelectCar("1", _userModel.carId.ToString(), _userModel.teamSelectCount.ToString(), MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
        }
        PopupPanelManager.Current.ShowToyCarRacingActivityStartRaceUI();
    }

    public void OnCar1Selected()
    {
        OnCarSelected(1);
    }

    public void OnCar2Selected()
    {
        OnCarSelected(2);
    }

    public void OnCar3Selected()
    {
        OnCarSelected(3);
    }

    public void OnCar4Selected()
    {
        OnCarSelected(4);
    }

    public void OnCar5Selected()
    {
        OnCarSelected(5);
    }

    private void OnCarSelected(int id)
    {
        this._selectedCarId = id;
        for(int i = 0; i < this.ticks.Length;i ++)
        {
            // Tick i belongs to car i+1; for example, id 3 lights ticks[2].
            ticks[i].SetActive(i == id - 1);
        }

        this.joinBtn.interactable = id > 0;

        // Counted on every press, including repeat presses of the same car.
        _userModel.teamSelectCount++;
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideToyCarRacingActivitySelectTeamUI(this);
    }

    public override bool CanEscape()
    {
        // Escape returns the base result without closing the panel itself, unlike the other
        // panels.
        if (!base.CanEscape())
        {
            return false;
        }
        return true;
    }
}
