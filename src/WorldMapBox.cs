/*
 * Popup that lays out the world map points with staggered intro animations and closes when a map
 * is picked or changes. Clicks on every point are disabled while the intros play and re-enabled by
 * OnAnimDone after a computed delay. A point matching the newly opened map plays the unlock
 * animation, and the pending name is then cleared. The box listens for the map change finished
 * event for its whole lifetime and closes with Goto when it fires.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using MTUnity;
using MTUnity.Actions;
using MTUnity.Utils;
using Spine;

public class WorldMapBox : PopupPanel
{
    public WorldMapPointIcon[] _worldMapPoints;
    private bool _isPlayAnim;

    protected override void Awake()
    {
        base.Awake();
        EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChanged);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        for (int i = 0; i < _worldMapPoints.Length; i++)
        {
            _worldMapPoints[i].SetClickEnable(false);
        }

        // Points start 0.5 s in and 0.1 s apart. Clicks return after the longest point's intro
        // length plus the final delay. With 3 points the final delay is 0.8 s, 0.1 s past the last
        // start.
        _isPlayAnim = true;
        float delay = 0.5f;
        float oneAnimTime = 0;
        for (int i = 0; i < _worldMapPoints.Length; i++)
        {
            _worldMapPoints[i].gameObject.SetActive(true);
            string pointName = _worldMapPoints[i].name;
            // Comparison is by GameObject name, which WorldMapPointIcon also uses as the portal's
            // target map name.
            if (pointName == HopEnvController.Current.newOpenMap)
            {
                oneAnimTime = Mathf.Max(oneAnimTime, _worldMapPoints[i].ShowAnim(WorldMapPointIcon.AnimType.Activing, null, delay));
                // Clearing the pending name means the unlock animation plays only on the first
                // showing after a map opens.
                HopEnvController.Current.newOpenMap = string.Empty;
            }
            else if(HopEnvController.Current.IsMapAreaUnlock(pointName))
            {
                oneAnimTime = Mathf.Max(oneAnimTime, _worldMapPoints[i].ShowAnim(WorldMapPointIcon.AnimType.Active, null, delay));
            }
            else
            {
                oneAnimTime = Mathf.Max(oneAnimTime, _worldMapPoints[i].ShowAnim(WorldMapPointIcon.AnimType.Disable, null, delay));
            }
            _worldMapPoints[i].SetClickCurrentCB(OnClickCurrentMap);

            delay += 0.1f;
        }

        this.gameObject.RunActions(new MTDelayTime(oneAnimTime + delay),
                                    new MTCallFunc(OnAnimDone));
    }

    /// <summary>
    /// Clearing _isPlayAnim here lets OnClickBackBtn close the box again.
    /// </summary>
    void OnAnimDone()
    {
        for (int i = 0; i < _worldMapPoints.Length; i++)
        {
            _worldMapPoints[i].SetClickEnable(true);
        }
        _isPlayAnim = false;
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
    }

    /// <summary>
    /// Unlike the back button, escape does not check _isPlayAnim; it only defers to the base panel.
    /// </summary>
    public override bool CanEscape()
    {
        if(!base.CanEscape()){
            return false;
        }
        OnClose(PopupPanelCloseType.Close);
        return true;
    }

    public void OnClickBackBtn()
    {
        if (_isPlayAnim)
        {
            return;
        }
        OnClose(PopupPanelCloseType.Close);
    }

    public void OnClose(PopupPanelCloseType closeType)
    {
        PopupPanelManager.Current.HideWorldMap(this, closeType);
    }

    /// <summary>
    /// Selecting the current map closes with Goto, the same close type used on a map change.
    /// </summary>
    private void OnClickCurrentMap()
    {
        PopupPanelManager.Current.HideWorldMap(this, PopupPanelCloseType.Goto);
    }

    private void OnMapChanged()
    {
        OnClose(PopupPanelCloseType.Goto);
    }
}
