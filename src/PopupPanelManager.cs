/*
 * Every Show method goes through ShowPanel, directly or through ShowPlainBox or ShowGiftBox, and
 * every Hide method goes through a null-checked HidePanel. ShowPanel looks up the list of panels
 * kept for the prefab name, reuses a suitable one or creates a new one, then builds a fresh
 * PopupPanelAnimInfo and calls Show on it. Single requests are refused while a panel of that name
 * is open; requests with single false stack extra instances.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the popup panels. A panel is loaded by its name through AssetBundleManager,
/// instantiated under the Box holder and shown with an anim info whose data is what the panel's
/// own code reads. A hidden panel stays (inactive) and is shown again by the next request for the
/// same name. Most panels are single: a request while one is open is refused. Boxes of the larger
/// game that this part does not hold (alerts, confirm, shop, start box, ...) open as a PlainPopupBox
/// named after the box, holding its info.
/// </summary>
public class PopupPanelManager : MonoBehaviour
{
    private static PopupPanelManager _current;

    /// <summary>
    /// When no manager is registered, the getter creates a GameObject kept across scene loads;
    /// AddComponent runs Awake first, which already registers the new instance, and the getter then
    /// assigns the same instance.
    /// </summary>
    public static PopupPanelManager Current
    {
        get
        {
            if (_current == null)
            {
                GameObject go = new GameObject("PopupPanelManager");
                DontDestroyOnLoad(go);
                _current = go.AddComponent<PopupPanelManager>();
            }
            return _current;
        }
    }

    /// <summary>
    /// Maps each prefab name to every panel instantiated for it, whether open, hiding or hidden;
    /// entries are pruned only when their object was destroyed.
    /// </summary>
    private readonly Dictionary<string, List<PopupPanel>> _panels = new Dictionary<string, List<PopupPanel>>();

    /// <summary>
    /// A manager only claims the slot when it is empty, so a second instance in a scene leaves the
    /// registered one in place and stays unregistered itself.
    /// </summary>
    private void Awake()
    {
        if (_current == null)
        {
            _current = this;
        }
    }

    private void OnDestroy()
    {
        // ReferenceEquals compares identity, so only the instance actually held in _current clears
        // the slot.
        if (ReferenceEquals(_current, this))
        {
            _current = null;
        }
    }

    // ---- activity panels ----

    public void ShowBalloonActivityMainUI(bool isAutoShow = false)
    {
        // isAutoShow is boxed as the anim info's data; the panel reads it back from there.
        ShowPanel<BalloonActivityMainUI>("BalloonActivityMainUI", isAutoShow, PopupPanelType.BalloonActivityBox);
    }

    public void HideBalloonActivityMainUI(BalloonActivityMainUI panel)
    {
        HidePanel(panel);
    }

    public void ShowBeachActivityBuyEnergyUI()
    {
        ShowPanel<BeachActivityBuyEnergyUI>("BeachActivityBuyEnergyUI", null, PopupPanelType.BeachActivityChanceUI);
    }

    /// <summary>
    /// Hides any of the beach activity panels (the controller closes them all through this).
    /// </summary>
    public void HideBeachActivityBuyEnergyUI(PopupPanel panel)
    {
        HidePanel(panel);
    }

    public void ShowBeachActivityIntroUI()
    {
        ShowPanel<BeachActivityIntroUI>("BeachActivityIntroUI", null, PopupPanelType.BeachActivityIntroUI);
    }

    public void HideBeachActivityIntroUI(BeachActivityIntroUI panel)
    {
        HidePanel(panel);
    }

    public void ShowBeachActivityMainUI()
    {
        ShowPanel<BeachActivityMainUI>("BeachActivityMainUI", null, PopupPanelType.BeachActivityMainUI);
    }

    public void HideBeachActivityMainUI(BeachActivityMainUI panel)
    {
        HidePanel(panel);
    }

    public void ShowBeachActivityStatusUI()
    {
        ShowPanel<BeachActivityStatusUI>("BeachActivityStatusUI", null, PopupPanelType.BeachActivityStatusUI);
    }

    public void HideBeachActivityStatusUI(BeachActivityStatusUI panel)
    {
        HidePanel(panel);
    }

    public void ShowFindDucksActivityMainUI(bool isAutoShow)
    {
        // The flag also goes into the log line, for example "auto show: True".
        ShowPlainBox("FindDucksActivityMainUI", isAutoShow, PopupPanelType.FindDucksActivityMainUI, PopupPanelWayType.Normal, "auto show: " + isAutoShow);
    }

    public void ShowFindDucksActivityMapEnegyUI()
    {
        // Closing the popup releases the held-back energy it shows.
        ConfirmBoxInfo info = new ConfirmBoxInfo();
        // The chained assignment hands the same ClearDelayInfos delegate to OK, cancel, close and
        // escape, so every way out of the box runs it exactly once through PlainPopupBox. The
        // controller is looked up when the box is shown.
        info.onEnsure = info.onCancel = info.onClose = info.escapeEvent = ActivityManager.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks).ClearDelayInfos;
        ShowPlainBox("FindDucksActivityMapEnegyUI", info, PopupPanelType.FindDucksActivityMapEnergyUI, PopupPanelWayType.Normal, string.Empty);
    }

    public void ShowFoodTruckActivityMainUI(bool isAutoShow)
    {
        ShowPanel<FoodTruckActivityMainUI>("FoodTruckActivityMainUI", isAutoShow, PopupPanelType.FoodTruckActivityMainUI);
    }

    public void HideFoodTruckActivityMainUI(FoodTruckActivityMainUI panel)
    {
        HidePanel(panel);
    }

    /// <summary>
    /// source is the tracking code of where the panel was opened from ("0" auto, "1" entry, ...).
    /// </summary>
    public void ShowLuckyStreakActivityMainUI(string source)
    {
        ShowPanel<LuckyStreakActivityMainUI>("LuckyStreakActivityMainUI", source, PopupPanelType.LuckyStreakActivityBox);
    }

    public void HideLuckyStreakActivityMainUI(LuckyStreakActivityMainUI panel)
    {
        HidePanel(panel);
    }

    public void ShowSaveMoneyActivityBox(bool isAutoShow)
    {
        ShowPanel<SaveMoneyActivityBox>("SaveMoneyActivityBox", isAutoShow, PopupPanelType.SaveMoneyActivityBox);
    }

    public void HideSaveMoneyActivityBox(SaveMoneyActivityBox panel)
    {
        HidePanel(panel);
    }

    public void ShowToyCarRacingActivityIntroUI(bool isAutoShow = false)
    {
        ShowPanel<ToyCarRacingActivityIntroUI>("ToyCarRacingActivityIntroUI", isAutoShow, PopupPanelType.ToyCarRacingActivityIntroUI);
    }

    public void HideToyCarRacingActivityIntroUI(ToyCarRacingActivityIntroUI panel)
    {
        HidePanel(panel);
    }

    public void ShowToyCarRacingActivityMainUI()
    {
        ShowPanel<ToyCarRacingActivityMainUI>("ToyCarRacingActivityMainUI", null, PopupPanelType.ToyCarRacingActivityMainUI);
    }

    public void HideToyCarRacingActivityMainUI(ToyCarRacingActivityMainUI panel)
    {
        HidePanel(panel);
    }

    public void ShowToyCarRacingActivitySelectTeamUI()
    {
        ShowPanel<ToyCarRacingActivitySelectTeamUI>("ToyCarRacingActivitySelectTeamUI", null, PopupPanelType.ToyCarRacingActivitySelectTeamUI);
    }

    public void HideToyCarRacingActivitySelectTeamUI(ToyCarRacingActivitySelectTeamUI panel)
    {
        HidePanel(panel);
    }

    public void ShowToyCarRacingActivityStartRaceUI()
    {
        ShowPlainBox("ToyCarRacingActivityStartRaceUI", null, PopupPanelType.ToyCarRacingActivityStartRaceUI, PopupPanelWayType.Normal, string.Empty);
    }

    // ---- reward, level and user panels ----

    /// <summary>
    /// Several gift views may be open at once (one per reward box).
    /// </summary>
    public void ShowOpenGiftView(OpenGiftView.Data data)
    {
        // single is false, so another gift view opens beside those already open: for a list
        // holding one open and one hiding view, both are skipped and a third is created.
        ShowPanel<OpenGiftView>("OpenGiftView", data, PopupPanelType.OpenGiftView, PopupPanelWayType.Normal, false);
    }

    public void HideOpenGiftView(OpenGiftView panel)
    {
        HidePanel(panel);
    }

    public void ShowMorePropBuyBox(PropBuyInfo info)
    {
        ShowPanel<MorePropBuyPanel>("MorePropBuyPanel", info, PopupPanelType.PropBuyBox);
    }

    public void HideMorePropBuyBox(MorePropBuyPanel panel, PropBuyInfo info, PopupPanelWayType wayType, PopupPanelCloseType closeType)
    {
        // Closes with the given way type, which PopupPanel.Hide stores in the anim info for the
        // panel's OnHideEffectDone.
        HidePanel(panel, wayType);
    }

    /// <summary>
    /// url is the tutorial video the panel plays.
    /// </summary>
    public void ShowObstaclesIntroducePanel(string url)
    {
        ShowPanel<ObstaclesIntroducePanel>("ObstaclesIntroducePanel", url, PopupPanelType.ObstaclesIntroducePanel);
    }

    public void HideObstaclesIntroducePanel(ObstaclesIntroducePanel panel)
    {
        HidePanel(panel);
    }

    public void ShowUserSyncChooseBox(UserSyncChooseBoxData data)
    {
        ShowPanel<UserSyncChooseBox>("UserSyncChooseBox", data, PopupPanelType.UserSyncChooseBox);
    }

    public void HideUserSyncChooseBox(UserSyncChooseBox panel)
    {
        HidePanel(panel);
    }

    /// <summary>
    /// The confirm box reads the chosen side back from the choose box it is given.
    /// </summary>
    public void ShowUserSyncConfirmBox(UserSyncChooseBox chooseBox)
    {
        ShowPanel<UserSyncConfirmBox>("UserSyncConfirmBox", chooseBox, PopupPanelType.UserSyncConfirmBox);
    }

    public void HideUserSyncConfirmBox(UserSyncConfirmBox panel)
    {
        HidePanel(panel);
    }

    public void ShowVideoAdsRewardBox()
    {
        ShowPanel<VideoAdsRewardBox>("VideoAdsRewardBox", null, PopupPanelType.VideoAdsRewardBox);
    }

    public void HideVideoAdsRewardBox(VideoAdsRewardBox panel)
    {
        HidePanel(panel);
    }

    public void ShowWorldMap()
    {
        ShowPanel<WorldMapBox>("WorldMapBox", null, PopupPanelType.WorldMapBox);
    }

    public void HideWorldMap(WorldMapBox panel, PopupPanelCloseType closeType)
    {
        HidePanel(panel);
    }

    // ---- promotion gift boxes: true when the box opened ----

    public bool ShowAmazonGiftBox(DiamondPayItem item, string source, bool isAutoPop)
    {
        return ShowGiftBox<AmazonGiftBox>("AmazonGiftBox", item, source, isAutoPop, PopupPanelType.AmazonGiftBox);
    }

    public bool ShowFindDucksGiftBox(DiamondPayItem item, string source, bool isAutoPop)
    {
        return ShowGiftBox<FindDucksGiftBox>("FindDucksGiftBox", item, source, isAutoPop, PopupPanelType.FindDucksGiftBox);
    }

    public bool ShowSaleGiftBoxUI(DiamondPayItem item, string source, bool isAutoPop)
    {
        return ShowGiftBox<CoinSaleGiftBoxPop>("CoinSaleGiftBoxPop", item, source, isAutoPop, PopupPanelType.CoinSaleGiftBox);
    }

    public bool ShowSaleFeatureGiftBoxUI(DiamondPayItem item, string source, bool isAutoPop)
    {
        return ShowGiftBox<CoinSaleFeatureGiftBoxPop>("CoinSaleFeatureGiftBoxPop", item, source, isAutoPop, PopupPanelType.CoinSaleFeatureGiftBoxPop);
    }

    // ---- boxes of the larger game, shown as plain boxes holding their info ----

    public void ShowAlert(PopupPanelType type, AlertInfo info, AlertType alertType)
    {
        // Alerts, confirm, purchase prompt and prop claim boxes pass single false, so several of
        // each may stack at once.
        ShowPlainBox("AlertBox", info, type, PopupPanelWayType.Normal, type + " (" + alertType + "): " + (info != null ? info.content : string.Empty), false);
    }

    public void ShowConfirmBox(ConfirmBoxInfo info)
    {
        ShowPlainBox("ConfirmBox", info, PopupPanelType.ConfirmBox, PopupPanelWayType.Normal, info != null ? info.content : string.Empty, false);
    }

    public void ShowPurchasePromptBox(PurchasePromptBoxInfo info)
    {
        // Any result other than Success, and a null info, picks the failed type.
        PopupPanelType type = info != null && info.result == MTUnity.Purchase.MTPurchaseResult.Success ? PopupPanelType.PurchasePromptBox_Succ : PopupPanelType.PurchasePromptBox_Failed;
        ShowPlainBox("PurchasePromptBox", info, type, PopupPanelWayType.Normal, info != null ? info.iapId + " " + info.result : string.Empty, false);
    }

    public void ShowPropClaimBox(PropClaimInfo info, PopupPanelWayType wayType)
    {
        ShowPlainBox("PropClaimBox", info, PopupPanelType.PropClaimBox, wayType, info != null ? "prop " + info.id + " of type " + info.type + " x" + info.num : string.Empty, false);
    }

    public void ShowDiamondShopBox(DiamondShopBoxInfo info, bool isAutoPop)
    {
        ShowPlainBox("DiamondShopBox", info, PopupPanelType.DiamondShop, PopupPanelWayType.Normal, info != null ? "via " + info.payVia + ", tab " + info.tab : string.Empty);
    }

    public void ShowSettingBox()
    {
        ShowPlainBox("SettingBox", null, PopupPanelType.SettingBox, PopupPanelWayType.Normal, string.Empty);
    }

    public void ShowNetworkDisconnectivityBox()
    {
        ShowPlainBox("NetworkDisconnectivityBox", null, PopupPanelType.NetworkDisconnectivityBox, PopupPanelWayType.Normal, string.Empty);
    }

    public void ShowResourcesDownloadBox()
    {
        ShowPlainBox("ResourcesDownloadBox", null, PopupPanelType.ResourcesDownloadBox, PopupPanelWayType.Normal, string.Empty);
    }

    public void ShowTimeSpeedUpBox(string id, PopupPanelWayType wayType, object data)
    {
        // The id string itself is the info the plain box holds.
        ShowPlainBox("TimeSpeedUpBox", id, PopupPanelType.TimeSpeedUpBox, wayType, "id " + id);
    }

    public void ShowStartBox(int levelId, PopupPanelWayType wayType, ShowStartBoxReason reason, object data = null)
    {
        // levelId is boxed as the info; reason only reaches the log line, for example "level 12
        // (reason)".
        ShowPlainBox("StartBox", levelId, PopupPanelType.StartBox, wayType, "level " + levelId + " (" + reason + ")");
    }

    // ---- common ----

    private bool ShowGiftBox<T>(string name, DiamondPayItem item, string source, bool isAutoPop, PopupPanelType type) where T : PopupPanel
    {
        // A null item opens nothing and reports false.
        if (item == null)
        {
            return false;
        }
        // source goes into trackV4 and the auto flag into trackV3 as 1 or 0; single is true, so a
        // request while the same box is open returns null and the method reports false.
        T panel = ShowPanel<T>(name, item, type, PopupPanelWayType.Normal, true, source, isAutoPop ? 1 : 0);
        if (panel == null)
        {
            return false;
        }
        Debug.Log("PopupPanelManager: show " + name + " for " + item.iapId + " (" + source + ")");
        return true;
    }

    /// <summary>
    /// Logs only when the box opened; a refused request was already logged by ShowPanel.
    /// </summary>
    private void ShowPlainBox(string name, object info, PopupPanelType type, PopupPanelWayType wayType, string description, bool single = true)
    {
        if (ShowPanel<PlainPopupBox>(name, info, type, wayType, single) != null)
        {
            Debug.Log("PopupPanelManager: show " + name + (string.IsNullOrEmpty(description) ? string.Empty : ": " + description));
        }
    }

    /// <summary>
    /// Shows the panel named name and returns it, or null when a single panel of that name is
    /// already open.
    /// </summary>
    private T ShowPanel<T>(string name, object data, PopupPanelType type, PopupPanelWayType wayType = PopupPanelWayType.Normal, bool single = true, string trackV4 = "", int trackV3 = 0) where T : PopupPanel
    {
        // GetPanels also drops destroyed entries, so every candidate below is a live object.
        List<PopupPanel> panels = GetPanels(name);
        T panel = null;
        foreach (PopupPanel candidate in panels)
        {
            // Objects kept under the same name but of another component type are never reused for
            // this request.
            if (!(candidate is T))
            {
                continue;
            }
            // An open panel refuses a single request outright; for a stacking request it is
            // skipped so a free instance can be found.
            if (candidate.IsShown() && !candidate.IsHiding())
            {
                if (single)
                {
                    Debug.Log("PopupPanelManager: " + name + " is already open");
                    return null;
                }
                continue;
            }
            // A hiding panel is skipped by stacking requests, which leave it to finish closing. A
            // single request finishes the hide at once through CompleteHide, which runs
            // OnHideEffectDone and deactivates the panel, and then shows the same object again.
            if (candidate.IsHiding())
            {
                // A single panel asked for again while it closes is shown again at once.
                if (!single)
                {
                    continue;
                }
                candidate.CompleteHide();
            }
            // Reached by a hidden panel or a single panel whose hide was just completed; the first
            // such match wins.
            panel = (T)candidate;
            break;
        }
        // With no reusable match a new panel is created and appended, so the next request for the
        // name can reuse it once it is hidden.
        if (panel == null)
        {
            panel = CreatePanel<T>(name);
            panels.Add(panel);
        }

        // Each request gets a new anim info: url is the prefab name, popupPanelType the requested
        // type and trackV1 the PopupPanelType; the panel's show code reads data from it.
        PopupPanelAnimInfo animInfo = new PopupPanelAnimInfo();
        animInfo.url = name;
        animInfo.popupPanelType = typeof(T);
        animInfo.wayType = wayType;
        animInfo.data = data;
        animInfo.trackV1 = type;
        animInfo.trackV3 = trackV3;
        animInfo.trackV4 = trackV4;
        // InvokeOnLoadDone gets the panel before Show, so it runs ahead of the panel's
        // OnShowEffectStart.
        animInfo.InvokeOnLoadDone(panel);
        // Show replaces any anim info the panel kept from an earlier opening, so a reused panel
        // never sees stale data.
        panel.Show(animInfo);
        return panel;
    }

    private T CreatePanel<T>(string name) where T : PopupPanel
    {
        // New panels sit under the UIManager's Box holder, whichever scene is loaded.
        Transform holder = MTUnity.Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Box);
        GameObject prefab = MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(name);
        // With no prefab for the name an empty GameObject stands in, so a request never fails for
        // a missing asset.
        GameObject go = prefab != null ? Instantiate(prefab, holder, false) : new GameObject();
        // Setting the name drops the "(Clone)" suffix Instantiate adds, so the object is named
        // exactly after the request.
        go.name = name;
        if (prefab == null)
        {
            // The empty object is parented with worldPositionStays false, matching how the prefab
            // copy is placed.
            go.transform.SetParent(holder, false);
        }
        T panel = go.GetComponent<T>();
        // A prefab or empty object without a T component gets one added; its Awake then runs
        // inside AddComponent.
        if (panel == null)
        {
            panel = go.AddComponent<T>();
        }
        return panel;
    }

    private List<PopupPanel> GetPanels(string name)
    {
        List<PopupPanel> panels;
        // The list for a name is created the first time that name is requested and kept from then
        // on.
        if (!_panels.TryGetValue(name, out panels))
        {
            panels = new List<PopupPanel>();
            _panels[name] = panels;
        }
        // Panels whose holder went away are gone for good.
        panels.RemoveAll(p => p == null);
        return panels;
    }

    /// <summary>
    /// A null panel is ignored; PopupPanel.Hide itself leaves a panel that is already hiding or
    /// hidden alone.
    /// </summary>
    private void HidePanel(PopupPanel panel)
    {
        if (panel != null)
        {
            panel.Hide();
        }
    }

    /// <summary>
    /// Same null guard, but the way type given replaces the one the panel was shown with.
    /// </summary>
    private void HidePanel(PopupPanel panel, PopupPanelWayType wayType)
    {
        if (panel != null)
        {
            panel.Hide(wayType);
        }
    }
}
