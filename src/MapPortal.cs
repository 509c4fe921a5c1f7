/*
 * OnClick picks one of three outcomes: it ignores the tap while disabled or when no
 * HopEnvController exists, calls the current-map callback, or asks HopEnvController.CanEnterMap
 * (passing the lock tip) and, when allowed, switches maps behind the loading screen.
 */
using System;
using UnityEngine;

/// <summary>
/// A world map point the player taps to travel to targetMapName. Tapping the map already shown
/// calls OnClickCurrentMapCB, and a locked map calls OnClickLockAreaTip.
/// </summary>
public class MapPortal : MonoBehaviour
{
    private string _targetMapName = string.Empty;
    public string targetMapName
    {
        get { return _targetMapName; }
        set { _targetMapName = value; }
    }

    private Action _onClickCurrentMapCB;
    public Action OnClickCurrentMapCB
    {
        set { _onClickCurrentMapCB = value; }
    }

    private Action _onClickLockAreaTip;
    public Action OnClickLockAreaTip
    {
        set { _onClickLockAreaTip = value; }
    }

    private bool _enable = true;

    public void SetEnable(bool enable)
    {
        _enable = enable;
    }

    public void OnClick()
    {
        if (!_enable || HopEnvController.Current == null)
        {
            return;
        }
        // The user's current map enum is turned into its name, so targetMapName must spell it
        // exactly, case included.
        if (GameManager.Instance.User.CurrentMap.ToString() == _targetMapName)
        {
            if (_onClickCurrentMapCB != null)
            {
                _onClickCurrentMapCB();
            }
            return;
        }
        if (HopEnvController.Current.CanEnterMap(_targetMapName, true, _onClickLockAreaTip))
        {
            // The lambda captures this local copy, so changing targetMapName before the loading
            // screen runs the callback does not change the destination.
            string mapName = _targetMapName;
            LoadingTips.Instance.Show(true, () => HopEnvController.Current.ChangeMap(mapName), LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
        }
    }
}
