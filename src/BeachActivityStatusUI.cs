/*
 * Popup showing the beach activity's three periods. Each period has a box or a castle, a progress
 * bar, and its skin reward, shown either as a shadow or as the actual skin. Awake reads each
 * period's awards from the config, keeps the skin award's full name and the prefix before its
 * first underscore, and sets each bar's maximum to that period's level count. When the popup is
 * shown, it reads the user model: periods before the current one show the castle and skin, while
 * the current and later periods show the box and shadow. The third period switches on isCompleted
 * instead of period, and the popup closes itself if no model exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MTUnity;

public class BeachActivityStatusUI : PopupPanel
{
    public GameObject p1Box = null;
    public GameObject p1Castle = null;
    public MaskedProgressBar p1Progress = null;
    public Image p1SkinShadow = null;
    public Image p1Skin = null;

    public GameObject p2Box = null;
    public GameObject p2Castle = null;
    public MaskedProgressBar p2Progress = null;
    public Image p2SkinShadow = null;
    public Image p2Skin = null;

    public GameObject p3Box = null;
    public GameObject p3Castle = null;
    public MaskedProgressBar p3Progress = null;
    public Image p3SkinShadow = null;
    public Image p3Skin = null;

    public static BeachActivityStatusUI instance { get; private set; }

    /// <summary>
    /// Both arrays are indexed by period, and the code below reads indexes 0 to 2.
    /// </summary>
    private string[] _skinAwardItemTypes = new string[BeachActivityController.PERIOD_AMOUNT];
    private string[] _skinAwardItemName = new string[BeachActivityController.PERIOD_AMOUNT];

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < BeachActivityController.PERIOD_AMOUNT; ++i)
        {
            List<SystemAwardItem> awardItems = BeachActivityConfig.Current.GetAwards(i);
            foreach(SystemAwardItem item in awardItems)
            {
                // If a period has several skin awards, the last one wins. If it has none, its
                // entries stay null.
                if (item.type == SysteItemType.Skin)
                {
                    _skinAwardItemName[i] = (string)item.subType;
                    // Keeps the part before the first underscore, which names the shadow sprite
                    // file. For example, "a_b" gives "a", which loads ".../aShadow.png".
                    _skinAwardItemTypes[i] = ((string)item.subType).Split('_')[0];
                }
            }
        }

        p1Progress.MaxValue = BeachActivityConfig.Current.GetLevels(0).Count;
        p2Progress.MaxValue = BeachActivityConfig.Current.GetLevels(1).Count;
        p3Progress.MaxValue = BeachActivityConfig.Current.GetLevels(2).Count;

        instance = this;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        BeachActivityUserModel model = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);
        if (model == null)
        {
            ClosePanel();
            return;
        }

        // For example, at period 1 the first period shows its castle and skin. The second shows
        // its box, shadow and progress bar. The third shows its box and shadow unless isCompleted
        // is set.
        p1Box.SetActive(model.period <= 0);
        p1Castle.SetActive(model.period > 0);
        p1Progress.gameObject.SetActive(model.period == 0);
        p1SkinShadow.gameObject.SetActive(model.period <= 0);
        p1Skin.gameObject.SetActive(model.period > 0);

        p2Box.SetActive(model.period <= 1);
        p2Castle.SetActive(model.period > 1);
        p2Progress.gameObject.SetActive(model.period == 1);
        p2SkinShadow.gameObject.SetActive(model.period <= 1);
        p2Skin.gameObject.SetActive(model.period > 1);

        p3Box.SetActive(!model.isCompleted);
        p3Castle.SetActive(model.isCompleted);
        p3Progress.gameObject.SetActive(model.period == 2);
        p3SkinShadow.gameObject.SetActive(!model.isCompleted);
        p3Skin.gameObject.SetActive(model.isCompleted);

        // At most one bar is active, because each one checks period ==. The win count goes to
        // whichever bar that is.
        if (p1Progress.gameObject.activeSelf)
        {
            p1Progress.SetValueImmedia(model.winCount);
        }
        else if (p2Progress.gameObject.activeSelf)
        {
            p2Progress.SetValueImmedia(model.winCount);
        }
        else if (p3Progress.gameObject.activeSelf)
        {
            p3Progress.SetValueImmedia(model.winCount);
        }

        // Sprites are loaded only for images that are active, which skips lookups for hidden ones.
        if (p1SkinShadow.gameObject.activeSelf) p1SkinShadow.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/BeachPartyEvent/{0}Shadow.png", _skinAwardItemTypes[0]), null);
        if (p2SkinShadow.gameObject.activeSelf) p2SkinShadow.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/BeachPartyEvent/{0}Shadow.png", _skinAwardItemTypes[1]), null);
        if (p3SkinShadow.gameObject.activeSelf) p3SkinShadow.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/BeachPartyEvent/{0}Shadow.png", _skinAwardItemTypes[2]), null);
        
        // The real skin sprite is built from the full award name, not from the prefix.
        if(p1Skin.gameObject.activeSelf) p1Skin.sprite = AssetUtility.CreateSystemItem(SysteItemType.Skin, _skinAwardItemName[0]);
        if(p2Skin.gameObject.activeSelf) p2Skin.sprite = AssetUtility.CreateSystemItem(SysteItemType.Skin, _skinAwardItemName[1]);
        if(p3Skin.gameObject.activeSelf) p3Skin.sprite = AssetUtility.CreateSystemItem(SysteItemType.Skin, _skinAwardItemName[2]);
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityStatusUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;
        
        this.ClosePanel();
        return true;
    }
}
