/*
 * Decorates the normal and bonus level buttons with a prefab for the player's chosen car.
 * UpdateView loads the prefab once from the path GetAssetPath builds, then keeps one clone under
 * each decoration slot. Both slots are shown only when the activity manager allows the decoration
 * and the prefab loaded. Instance points at the live object from Awake until OnDestroy.
 */
using MTUnity.Actions;
using UnityEngine;
using MTUnity.UI;

public class ToyCarRacingActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static ToyCarRacingActivityLvBtnDeco Instance
    {
        get;
        private set;
    }

    private GameObject _decoPrefab;
    private GameObject _deco_n;
    private GameObject _deco_b;

    protected override void Awake()
    {
        ToyCarRacingActivityLvBtnDeco.Instance = this;

        base.Awake();
    }

    public override void UpdateView()
    {
        isCanShow = MTUnity.Singleton<ActivityManager>.Instance.GetIsShowLvBtnDeco(GetActivityType());
        if (isCanShow)
        {
            // Loaded once per lifetime, so the car id used is the one in the model at the first
            // successful load.
            if (_decoPrefab == null)
            {
                var path = GetAssetPath();
                if (!string.IsNullOrEmpty(path))
                {
                    _decoPrefab = MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(path);
                }
            }

            // Each slot gets its own clone; they are created once and re-parented and reset to the
            // slot origin on every call.
            if (_deco_n == null && null != _decoPrefab)
            {
                _deco_n = GameObject.Instantiate(_decoPrefab);
            }
            if (null != normalBtnDeco && null != _deco_n)
            {
                _deco_n.transform.SetParent(normalBtnDeco);
                _deco_n.transform.localPosition = Vector3.zero;
                _deco_n.transform.localScale = Vector3.one;
                _deco_n.transform.localEulerAngles = Vector3.zero;
            }

            if (_deco_b == null && null != _decoPrefab)
            {
                _deco_b = GameObject.Instantiate(_decoPrefab);
            }
            if (null != bonusBtnDeco && null != _deco_b)
            {
                _deco_b.transform.SetParent(bonusBtnDeco);
                _deco_b.transform.localPosition = Vector3.zero;
                _deco_b.transform.localScale = Vector3.one;
                _deco_b.transform.localEulerAngles = Vector3.zero;
            }

            // A missing or failed prefab load turns the decoration off, hiding both slots.
            isCanShow = isCanShow && _decoPrefab != null;
        }

        if (null != normalBtnDeco)
        {
            normalBtnDeco.gameObject.SetActive(isCanShow);
        }
        if (null != bonusBtnDeco)
        {
            bonusBtnDeco.gameObject.SetActive(isCanShow);
        }
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
    }

    protected override string GetAssetPath()
    {
        var userModel = MTUnity.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        // A path exists only in period 1 with a car chosen; for example, carId 3 gives
        // ToyCarLvDecoIcon3.prefab. Any other state returns null, and UpdateView skips loading.
        if (userModel != null && userModel.period == 1 && userModel.carId > 0)
        {
            return string.Format("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarLvDecoIcon{0}.prefab", userModel.carId.ToString());
        }
        return null;
    }

    private void OnDestroy()
    {
        ToyCarRacingActivityLvBtnDeco.Instance = null;
    }
}
