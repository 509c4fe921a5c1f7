/*
 * Keeps a cached top-bar widget for gold, stars and energy and decides which of those three
 * counters are visible. It also formats time spans into display strings. Callers push
 * UserInfoParams onto a stack with Show and pop them with Hide, and SetBase supplies a fallback
 * for when the stack is empty. Counters with pending delayed values stay visible no matter what
 * the current params say. UpdateActive merges these sources and plays show or hide animations only
 * for counters whose visibility changed. Model property bindings and delayed-info events from the
 * property views both lead back to UpdateActive or UpdateView.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserInfo : MonoBehaviour, UICacheInfo {
    public UIElementEffect goldView;
    public GoldPropertyView goldPropertyView;
    public GameObject goldPlusView;

    public UIElementEffect starView;
    public StarPropertyView starPropertyView;
    /// <summary>
    /// Fallback params, read by UpdateActive only while _paramses is empty.
    /// </summary>
    UserInfoParams _baseParams;
    private bool _currShowHeart = false;
    private bool _currShowGold = false;
    private bool _currShowStar = false;
    
    public GameObject starIcon;
    
    public GameObject goldIcon;
    #region UICacheInfo
    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Info;
    }
    bool UICacheInfo.GlobalCache()
    {
        return true;
    }
    GameObject UICacheInfo.CacheGameObject() { return gameObject; }
    #endregion

    /// <summary>
    /// Returns null when no UIManager exists; otherwise it returns whatever UserInfo the UIManager
    /// has cached.
    /// </summary>
    public static UserInfo Current
    {
        get
        {
            if (MTUnity.Singleton<UIManager>.Instance != null)
            {
                return MTUnity.Singleton<UIManager>.Instance.GetCacheGameObject<UserInfo>();
            }
            return null;
        }
    }

    /// <summary>
    /// True only when at least one counter is currently visible and a GameManager with a User
    /// exists. UpdateView checks this first, so hidden bars skip refreshing their counters.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return (_currShowHeart || _currShowGold || _currShowStar) && MTUnity.Singleton<GameManager>.Instance != null && MTUnity.Singleton<GameManager>.Instance.User != null;
        }
    }

    /// <summary>
    /// Drops both the base params and every pushed params, then recomputes. Counters stay visible
    /// only where a property view still holds delayed info.
    /// </summary>
    public void Reset()
    {
        _baseParams = null;
        _paramses.Clear();
        UpdateActive();
    }
    /// <summary>
    /// Assigning the same reference again returns early, so no animations or view refreshes are
    /// triggered.
    /// </summary>
    public void SetBase(UserInfoParams value)
    {
        if (_baseParams == value)
        {
            return;
        }
        _baseParams = value;
        UpdateActive();
    }

    /// <summary>
    /// Removing before adding moves an already-shown params to the end of the list. A repeated Show
    /// therefore makes it current without creating a duplicate entry.
    /// </summary>
    public void Show(UserInfoParams value)
    {
        _paramses.Remove(value);
        _paramses.Add(value);
        UpdateActive();
    }
    /// <summary>
    /// Recomputes only when the params was actually in the list, so hiding an unknown params does
    /// nothing.
    /// </summary>
    public void Hide(UserInfoParams value)
    {
        if (_paramses.Remove(value))
        {
            UpdateActive();
        }
    }
    /// <summary>
    /// Holds the show flags derived from the property views' HasDelayInfo. UpdateActive ORs these
    /// flags into the current params, so a counter with pending values cannot be hidden. Its plus
    /// flags are never read.
    /// </summary>
    UserInfoParams _propertyParams = new UserInfoParams(false);
    /// <summary>
    /// Used as a stack: the last element is the params in effect.
    /// </summary>
    List<UserInfoParams> _paramses = new List<UserInfoParams>();

    [SerializeField]
    EnergyPropertyBaseView _defaultEnergyPropertyView;
    EnergyPropertyBaseView _currEnergyPropertyView;
    /// <summary>
    /// The view set through SetCurrEnergyPropertyView takes priority; the serialized default is
    /// used only while no override is set.
    /// </summary>
    public EnergyPropertyBaseView energyPropertyView
    {
        get
        {
            if (_currEnergyPropertyView != null)
            {
                return _currEnergyPropertyView;
            }
            return _defaultEnergyPropertyView;
        }
    }

    /// <summary>
    /// Unsubscribes the old override before replacing it so that it no longer triggers
    /// PropertyInfoChanged. Passing null falls back to the default view, which keeps the
    /// subscription made in Awake.
    /// </summary>
    public void SetCurrEnergyPropertyView(EnergyPropertyBaseView view)
    {
        if (_currEnergyPropertyView != null)
        {
            _currEnergyPropertyView.onDelayInfoChanged -= PropertyInfoChanged;
        }
        _currEnergyPropertyView = view;

        if (_currEnergyPropertyView != null)
        {
            _currEnergyPropertyView.onDelayInfoChanged += PropertyInfoChanged;
        }
    }

    public void OnGoldPlusClick()
    {
        // The diamond shop opens only while the plus button is active, and UpdateActive toggles it
        // from showGoldPlus.
        if (goldPlusView.activeSelf)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.UserBar, null, null, "Coins"), false);
        }
    }

    void Awake() {
        // If the UIManager refuses this instance, Awake returns before subscribing to any view
        // events or model properties.
        if (!MTUnity.Singleton<UIManager>.Instance.AddCacheGameObject<UserInfo>(this))
        {
            return;
        }
        starPropertyView.onDelayInfoChanged += PropertyInfoChanged;
        _defaultEnergyPropertyView.onDelayInfoChanged += PropertyInfoChanged;
        goldPropertyView.onDelayInfoChanged += PropertyInfoChanged;
        goldView.actionFinishCallback += GoldButtonActionFinishCallback;
        MTUnity.ModelBinder.BindProp(UserModel.CASH_PROP_KEY, OnInfoChanged);
        MTUnity.ModelBinder.BindProp(UserModel.STAR_PROP_KEY, OnInfoChanged);
        MTUnity.ModelBinder.BindProp(UserModel.ENERGY_PROP_KEY, OnInfoChanged);
        MTUnity.ModelBinder.BindProp(UserModel.UNLIMIT_ENERGY_PROP_KEY, OnInfoChanged);
        UpdateActive();
    }
    /// <summary>
    /// Rebuilds _propertyParams from the three property views. The energy view is read through
    /// energyPropertyView, so an override view is the one consulted.
    /// </summary>
    void PropertyInfoChanged() 
    {
        _propertyParams.showHeart = energyPropertyView.HasDelayInfo;
        _propertyParams.showGold = this.goldPropertyView.HasDelayInfo;
        _propertyParams.showStar = this.starPropertyView.HasDelayInfo;
        UpdateActive();
    }
    /// <summary>
    /// When the gold show animation finishes without interruption, selectability is set to match
    /// whether the plus button is showing.
    /// </summary>
    void GoldButtonActionFinishCallback(bool interrupt) {
        if (!interrupt && goldView.IsShowAction)
        {
            goldView.SetSelectable(goldPlusView.activeSelf);
        }
    }
    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }
    void UpdateActive() {
        bool oldHeart = _currShowHeart;
        bool oldGold = _currShowGold;
        bool oldStar = _currShowStar;
        // The last pushed params wins; with an empty stack the base params is used, and that may
        // be null.
        UserInfoParams currParams = _paramses.Count > 0 ? _paramses[_paramses.Count - 1] : _baseParams;

        // Starts from the delayed-info flags. With no params, only counters holding pending values
        // are shown and both plus buttons are off.
        _currShowHeart = _propertyParams.showHeart;
        _currShowGold = _propertyParams.showGold;
        _currShowStar = _propertyParams.showStar;

        bool showHeartPlus = false;
        bool showGoldPlus = false;
        if (currParams != null)
        {
            _currShowHeart = _currShowHeart || currParams.showHeart;
            _currShowGold = _currShowGold || currParams.showGold;
            _currShowStar = _currShowStar || currParams.showStar;
            showHeartPlus = currParams.showHeartPlus;
            showGoldPlus = currParams.showGoldPlus;
        }

        // The energy view gets the new and old visibility and decides its own animation, while
        // gold and star are animated here.
        energyPropertyView.OnPramasChanged(showHeartPlus, _currShowHeart, oldHeart);

        goldPlusView.gameObject.SetActive(showGoldPlus);
        // Animations run only on a visibility change. For example, if gold goes from hidden to
        // shown, ShowAnim plays. If gold was already shown and stays shown, only its selectability
        // is refreshed.
        if (oldGold != _currShowGold)
        {
            if (_currShowGold)
            {
                goldView.ShowAnim();
            }
            else
            {
                goldView.HideAnim();
            }
        } else if (_currShowGold)
        {
            goldView.SetSelectable(showGoldPlus);
        }
        if (oldStar != _currShowStar)
        {
            if (_currShowStar)
            {
                starView.ShowAnim();
            }
            else
            {
                starView.HideAnim();
            }
        }
        UpdateView();
    }

    /// <summary>
    /// Skips the refresh when IsActive is false, so bound model changes do nothing while the bar is
    /// hidden.
    /// </summary>
    void UpdateView()
    {
        if (!IsActive)
        {
            return;
        }
        energyPropertyView.UpdateView();
        goldPropertyView.UpdateView();
        starPropertyView.UpdateView();
    }

    public Vector3 GetStarViewPos(Transform relativeTo = null) {
        return GetViewPos(starIcon, relativeTo);
    }
    public Vector3 GetGoldViewPos(Transform relativeTo = null) {
        return GetViewPos(goldIcon, relativeTo);
    }
    /// <summary>
    /// Returns the icon's world position, or the origin when view is null, converted into
    /// relativeTo's local space when relativeTo is given.
    /// </summary>
    public Vector3 GetViewPos(GameObject view, Transform relativeTo = null)
    {
        Vector3 pos = new Vector3(0, 0, 0);
        if (view != null)
        {
            pos = view.transform.position;
        }
        if (relativeTo != null)
        {
            pos = relativeTo.InverseTransformPoint(pos);
        }
        return pos;
    }

    /// <summary>
    /// Anything over one day is rounded up to whole days: 90000 s gives 90000/86400 ≈ 1.04, which
    /// becomes 2 days. Exactly 86400 s is not over a day and falls through to hours as 24. Anything
    /// at or below an hour is shown as mm:ss, so 3600 gives "60:00" and 65 gives "01:05".
    /// </summary>
    public static string FormatUnlimitedTime(int time) {
        if (time > 24 * 60 * 60) {
            int day = Mathf.CeilToInt(time / (float)(24 * 60 * 60));
            return string.Format(LangConfig.Current.GetLangByKey("timeDisplay.days"), day);
        }
        if (time > 60 * 60) {
            int hour = Mathf.CeilToInt(time / (float)(60 * 60));
            return string.Format(LangConfig.Current.GetLangByKey("timeDisplay.hours"), hour);
        }
        int min = time /60;
        int sec = time % 60;
        return string.Format("{0:D2}:{1:D2}", min,sec);
    }
    /// <summary>
    /// Uses inclusive thresholds and rounds to the nearest whole unit instead of rounding up. It
    /// also picks singular or plural language keys. When simple is true it returns a bare suffix
    /// form such as "3h".
    /// </summary>
    [System.Obsolete(" call FormatUnlimitedTime replace ")]
    public static string FormatUnlimitedTime_Obsolete(int time, bool simple=false)
    {
        string clockStr = string.Empty;
        if (time >= (24 * 60 * 60))
        {
            int day = (int)System.Math.Round(time / (24 * 60 * 60.0));
            if (simple)
            {
                return day + "d";
            }

            string format;
            if (day > 1)
            {
                format = LangConfig.Current.GetLangByKey("timeDisplay.days");
            }
            else
            {
                format = LangConfig.Current.GetLangByKey("timeDisplay.day");
            }
            return string.Format(format, day);
        }
        else if (time >= (60 * 60))
        {
            int hour = (int)System.Math.Round(time / (60 * 60.0));
            if (simple)
            {
                return hour + "h";
                
            }
            string format;
            if (hour > 1)
            {
                format = LangConfig.Current.GetLangByKey("timeDisplay.hours");
            }
            else
            {
                format = LangConfig.Current.GetLangByKey("timeDisplay.hour");
            }
            return string.Format(format, hour);
        }
        else
        {
            int minute = 0;
            int second = 0;
            // Below an hour, time is split into minutes and seconds, and each part is padded to
            // two digits by hand. For example, 125 gives "02:05".
            if (time >= 60)
            {
                minute = time / 60;
                time = time % 60;
            }
            second = time;
            if (minute > 9)
            {
                clockStr += minute + ":";
            }
            else
            {
                clockStr += "0" + minute + ":";
            }
            if (second > 9)
            {
                clockStr += second;
            }
            else
            {
                clockStr += "0" + second;
            }
        }
        return clockStr;
    }

}
