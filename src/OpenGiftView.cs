/*
 * Plays a reward box opening and reveals its awards in batches. OnShowEffectStart queues all
 * non-skin awards as one batch and each skin alone, poses the Spine box, and places it in the
 * animation container. The box opens when its curve ends, or otherwise when the show effect ends;
 * Spine events from the opening then show a batch. After the continue prompt appears, a click,
 * overlay click or Escape flies or hides that batch and shows the next. An empty queue hides the
 * panel, which then destroys the box and raises OPEN_GIFT_VIEW_CLOSED.
 */
using System.Collections.Generic;
using MTUnity;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using MTUnity.Actions;
using MTUnity.Utils;
using Spine.Unity;
using System;
using System.Collections;

public class OpenGiftView : PopupPanel
{
	/// <summary>
	/// Event name raised with the box's source type once the panel has finished hiding.
	/// </summary>
	public const string OPEN_GIFT_VIEW_CLOSED = "OPEN_GIFT_VIEW_CLOSED";
	
	public Transform itemsHolder;
	public SystemAwardItemView itemPerfab;
    public GameObject continueView;
	public UITextLanguage introduceWord;
    public Transform animationContainer;
	
	/// <summary>
	/// Popup payload holding the awards, the box's config, and the property-view delay infos that
	/// are removed when a non-skin batch is dismissed.
	/// </summary>
	public class Data
	{
		public readonly List<SystemAwardItem> awards;
		public readonly RewardBoxConfig rewardBoxConfig;
        public readonly PropertyViewDelayInfo<int> delayInfoGold;
        public readonly PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy;
        public readonly PropertyViewDelayInfo<int> delayInfoStar;

		public readonly bool showBlackShade = true;
		public readonly string introduceKey = string.Empty;
		public Data (List<SystemAwardItem> awards, Transform spineContainer, PropertyViewDelayInfo<int> delayInfoGold, PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy, PropertyViewDelayInfo<int> delayInfoStar, string introduceKey = "", bool showBlackShades = true)
		{
			this.awards = awards;
            // Reuses an existing box: it takes the box's RewardBoxConfig and moves it under the UI
            // effect holder until SetContainerParent reparents it.
            this.rewardBoxConfig = spineContainer.GetComponent<RewardBoxConfig>();
            this.rewardBoxConfig.transform.SetParent(MTUnity.Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect));
            this.delayInfoGold = delayInfoGold;
            this.delayInfoEnergy = delayInfoEnergy;
            this.delayInfoStar = delayInfoStar;

            this.introduceKey = introduceKey;

			this.showBlackShade = showBlackShades;
		}
		public Data (List<SystemAwardItem> awards, string path, PropertyViewDelayInfo<int> delayInfoGold, PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy, PropertyViewDelayInfo<int> delayInfoStar, string introduceKey = "", bool showBlackShade = true)
		{
			this.awards = awards;
            // Creates the box from a prefab path instead of reusing one, and starts its animation
            // immediately.
            var box = AssetUtility.InstantiatePrefab(path, true, true, true);
            this.rewardBoxConfig = box.GetComponent<RewardBoxConfig>();
            this.rewardBoxConfig.ShowAnimation();

            this.delayInfoGold = delayInfoGold;
            this.delayInfoEnergy = delayInfoEnergy;
            this.delayInfoStar = delayInfoStar;

            this.introduceKey = introduceKey;
            this.showBlackShade = showBlackShade;
		}
		public void ResetBoxTransIfNoParent (Transform parent)
		{
			// Only a parentless box is placed here, at anchored position (300, 300) with identity
			// rotation and unit scale; a box that already has a parent is left as it is.
			if (this.rewardBoxConfig.transform.parent == null) {
				RectTransform rtf = this.rewardBoxConfig.transform as RectTransform;
				rtf.SetParent(parent);
				rtf.anchoredPosition3D = Vector3.zero;
				rtf.anchoredPosition = new Vector2(300,300);
                rtf.localRotation = Quaternion.identity;
				rtf.localScale = Vector3.one;
			}
		}
        public void ClearDelayInfo()
        {
            // Each delay info is removed only if one was given; null entries are skipped.
            if (this.delayInfoGold != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(this.delayInfoGold);
            }
            if (this.delayInfoEnergy != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(this.delayInfoEnergy);
            }
            if (this.delayInfoStar != null)
            {
                UserInfo.Current.starPropertyView.RemoveDelayInfo(this.delayInfoStar);
            }
        }
        public void SetContainerParent(Transform parent)
        {
            this.ResetBoxTransIfNoParent(parent);
            // Passing true keeps the box at its current world position, so a box with a curve can
            // animate from there. The z value is then flattened to zero, and a box without a curve
            // is snapped to the container's origin.
            this.rewardBoxConfig.transform.SetParent(parent, true);
            Vector3 localPos = this.rewardBoxConfig.transform.localPosition;
            localPos.z = 0;
            this.rewardBoxConfig.transform.localPosition = localPos;
            if (this.rewardBoxConfig.curve == null)
            {
                this.rewardBoxConfig.transform.localPosition = Vector3.zero;
            }
            this.rewardBoxConfig.transform.localScale = Vector3.one;
            this.rewardBoxConfig.transform.localRotation = Quaternion.identity;
        }
	}
	//---
	
	private Data _data;

    /// <summary>
    /// Award batches still to show: the first holds every non-skin award, and each later batch
    /// holds a single skin.
    /// </summary>
    private Queue<List<SystemAwardItem>> _itemsQueue = new Queue<List<SystemAwardItem>>();

    /// <summary>
    /// Effect type returned by the GetEffectTypeByWayType override: NONE while a curve-driven box
    /// is being shown, and the base type otherwise.
    /// </summary>
    private PopupEffectType _popupEffectType;
	
	private float _defaultAlphaValue;

	/// <summary>
	/// Set only when a batch's first item is a skin. HideAwardItems then uses this effect's hide
	/// animation instead of flying props.
	/// </summary>
	private UIElementEffect _currUIElementEffect;

	private List<SystemAwardItemView> _items = new List<SystemAwardItemView>();
	
	protected override void Awake ()
	{
		base.Awake();
		
		// Captured once so that a payload with showBlackShade false can zero the shade and a later
		// payload can restore it.
		this._defaultAlphaValue = this._uiBoxOverlayInfo.alphaValue;

		EventTriggerListener.Get(mainContent.gameObject).onClick += this.OnMainContentClick;
	}

	protected override void OnShowEffectStart ()
	{
		this._data = this._popupPanelAnimInfo.data as Data;
		
		this._uiBoxOverlayInfo.alphaValue = this._data.showBlackShade ? this._defaultAlphaValue : 0f;

		// This is set before the base call because the GetEffectTypeByWayType override returns
		// this field; with a curve, the box animates itself and the override reports NONE.
		this._popupEffectType = this._data.rewardBoxConfig.curve != null ? PopupEffectType.NONE : base.GetEffectTypeByWayType(this._popupPanelAnimInfo.wayType);
		
		base.OnShowEffectStart();

        _itemsQueue.Clear();
        List<SystemAwardItem> otherItems = new List<SystemAwardItem>();
        List<SystemAwardItem> skinItems = new List<SystemAwardItem>();
        for (int i = 0; i < this._data.awards.Count; i++)
        {
            if (this._data.awards[i].type == SysteItemType.Skin)
            {
                skinItems.Add(this._data.awards[i]);
            }
            else
            {
                otherItems.Add(this._data.awards[i]);
            }
        }
        // For example, awards [Coin, Skin A, Energy, Skin B] become the batches [Energy, Coin],
        // [Skin A], [Skin B].
        if (otherItems.Count > 0)
        {
            // The comparator ranks energy and unlimited energy first, then diamonds, and returns 0
            // for other pairs; List.Sort is not stable, so equal-ranked items may change order.
            otherItems.Sort(delegate(SystemAwardItem item1, SystemAwardItem item2)
            {
                if (item1.type == SysteItemType.Energy || item1.type == SysteItemType.UnlimitEnergy)
                {
                    return -1;
                }
                if (item2.type == SysteItemType.Energy || item2.type == SysteItemType.UnlimitEnergy)
                {
                    return 1;
                }
                if (item1.type == SysteItemType.Diamond)
                {
                    return -1;
                }
                if (item2.type == SysteItemType.Diamond)
                {
                    return 1;
                }
                return 0;
            });
            this._itemsQueue.Enqueue(otherItems);
        }
        foreach (SystemAwardItem skinItem in skinItems)
        {
            List<SystemAwardItem> list = new List<SystemAwardItem>(1);
            list.Add(skinItem);
            this._itemsQueue.Enqueue(list);
        }

        ResetAwardItems();
		
		this.continueView.SetActive(false);
		
		// Removing the handler before adding it keeps a single OnGiftAnimEvent handler on the
		// state across showings.
		_data.rewardBoxConfig.anim.AnimationState.Event -= OnGiftAnimEvent;
		_data.rewardBoxConfig.anim.AnimationState.ClearTracks();
		_data.rewardBoxConfig.anim.AnimationState.Event += OnGiftAnimEvent;
		// Poses the box at the first frame of still1 until OpenRewardBox switches track 0 to shou.
		Spine.Animation anim = _data.rewardBoxConfig.anim.SkeletonData.FindAnimation("still1");
		_data.rewardBoxConfig.anim.AnimationState.SetAnimation(0, anim, false);
		_data.rewardBoxConfig.anim.Skeleton.PoseWithAnimation(anim, 0, false);

        _data.rewardBoxConfig.ShowImage();
        _data.SetContainerParent(animationContainer);

        // With a curve, opening waits for the curve to finish; without one, OnShowEffectDone opens
        // the box.
        if (this._data.rewardBoxConfig.curve != null)
        {
            this._data.rewardBoxConfig.curve.endCallBack = () =>
            {
                OpenRewardBox();
            };
            this._data.rewardBoxConfig.SetupCurveAndExcude();
        }

        if (!string.IsNullOrEmpty(_data.introduceKey)) {
			this.introduceWord.gameObject.SetActive(true);
			this.introduceWord.langKey = _data.introduceKey;
			this.introduceWord.Refresh();
		}
		else {
			this.introduceWord.gameObject.SetActive(false);
		}
	}
	protected override void OnShowEffectDone ()
	{
		base.OnShowEffectDone();

        // Restored to the base effect so the hide plays its normal effect even for a curve-driven
        // box.
        this._popupEffectType = base.GetEffectTypeByWayType(this._popupPanelAnimInfo.wayType);

        if (this._data.rewardBoxConfig.curve == null)
        {
            OpenRewardBox();
        }
	}
	protected override void OnHideEffectDone ()
	{
		base.OnHideEffectDone();

		// The box is destroyed once hiding finishes, and listeners then receive its source type.
		GameObject.Destroy(this._data.rewardBoxConfig.gameObject);

        EventManager.ExecuteEvent<RewardBoxSourceType>(OPEN_GIFT_VIEW_CLOSED, this._data.rewardBoxConfig.sourceType);
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return this._popupEffectType;
    }

    /// <summary>
    /// Every Spine event on the box's animation state advances to the next batch, so the events in
    /// the opening animation decide when awards appear.
    /// </summary>
    public void OnGiftAnimEvent(TrackEntry trackEntry, Spine.Event e)
    {
        ShowAwardItems();
    }

    private void ResetAwardItems()
    {
        // Clears the batch's views and keeps the template hidden for reuse. Detaching the finish
        // callback stops a reset skin effect from advancing the following batch.
        this.itemsHolder.RemovePartChildren(this.itemPerfab.transform);
        this.itemPerfab.gameObject.SetActive(false);
        this._items.Clear();
        if (this._currUIElementEffect != null)
        {
            this._currUIElementEffect.Reset();
            this._currUIElementEffect.actionFinishCallback -= HideAwardItemsFinishCallback;
        }
    }

    /// <summary>
    /// The sound is picked by source type, and other source types play none. Then shou is played
    /// once on track 0, and Update(0) advances the skeleton by zero time so the change takes effect
    /// at once.
    /// </summary>
    private void OpenRewardBox()
    {
        //visiable action and spine.
        if (this._data.rewardBoxConfig.sourceType == RewardBoxSourceType.DailyBonus)
        {
            SoundManager.Instance.OpenDailyChest();
        }
        else if (this._data.rewardBoxConfig.sourceType == RewardBoxSourceType.Gift || this._data.rewardBoxConfig.sourceType == RewardBoxSourceType.BonusGift)
        {
            SoundManager.Instance.OpenGiftBox();
        }
        _data.rewardBoxConfig.ShowAnimation();
        _data.rewardBoxConfig.UseDefaultMat();
        _data.rewardBoxConfig.anim.AnimationState.SetAnimation(0, "shou", false);
        _data.rewardBoxConfig.anim.Update(0f);
    }

    private void ShowAwardItems()
    {
        // An exhausted queue closes the panel; this is how the final dismissal ends the view.
        if (this._itemsQueue.Count == 0)
        {
            PopupPanelManager.Current.HideOpenGiftView(this);
            return;
        }
        List<SystemAwardItem> awardItems = this._itemsQueue.Dequeue();
        if (awardItems.Count == 0)
        {
            PopupPanelManager.Current.HideOpenGiftView(this);
            return;
        }

        this._currUIElementEffect = null;
        float delayTime = 0f;
        for (int i = 0; i < awardItems.Count; i++)
        {
            SystemAwardItemView itemView = null;
            // The template view is reused for the first item, and extra views are cloned for the
            // rest. A skin as the first item supplies its UIElementEffect, which the later hide
            // uses instead of flying.
            if (i == 0)
            {
                this.itemPerfab.gameObject.SetActive(true);
                itemView = this.itemPerfab;
                if(awardItems[i].type == SysteItemType.Skin)
                {
                    this._currUIElementEffect = itemView.GetComponent<UIElementEffect>();
                }
            }
            else
            {
                itemView = GameObject.Instantiate(this.itemPerfab);
                this.itemsHolder.AddChild(itemView.transform, false);
            }
            itemView.transform.GetChild(0).gameObject.SetActive(true);
            itemView.UpdateView(awardItems[i]);
            // FlyProp targets are set only for batches without that effect, which are the only
            // batches that fly.
            if (this._currUIElementEffect == null)
            {
                itemView.GetComponentInChildren<FlyProp>().item = awardItems[i];
            }

            base.StartCoroutine(ItemAction(itemView.gameObject, delayTime, i == awardItems.Count - 1));
            this._items.Add(itemView);

            // Starts are staggered by 1/15 s, so the third item begins about 0.133 s after the
            // first.
            delayTime += 1f / 15f;
        }
    }

    private IEnumerator ItemAction(GameObject item, float delayTime, bool last)
    {
        // The child is hidden for one frame. Its world position is then read as the landing spot
        // before it is moved to the box's begin point at 0.2 scale.
        GameObject target = item.transform.GetChild(0).gameObject;
        target.SetActive(false);
        yield return null;
        target.SetActive(true);
        Vector3 targetPos = target.transform.position;
        target.transform.position = this._data.rewardBoxConfig.rewardItemMoveBeginPos.position;
        Vector3 disPos = targetPos - target.transform.position;
        target.transform.localScale = Vector3.one * 0.2f;
        
        // The move has three steps of 0.2, 0.233 and 0.167 s: it overshoots by 1/9 of the travel
        // at scale 1.05, falls back to 1/18 short at 0.95, then settles at 1. For a travel of
        // (900, 0), the item passes target + 100, then target - 50.
        MTSpawn act1 = new MTSpawn(
			new MTScaleTo(0.2f, 1.05f, 1.05f, 1.05f), 
			new MTMoveTo(0.2f, targetPos + disPos / 9, true));
		MTSpawn act2 = new MTSpawn(
			new MTScaleTo(0.233333333f, 0.95f, 0.95f, 0.95f), 
			new MTMoveTo(0.233333333f, targetPos - disPos / 18, true));
        MTSpawn act3 = new MTSpawn(
			new MTScaleTo(0.16666667f, 1f, 1f, 1f), 
			new MTMoveTo(0.16666667f, targetPos, true));
        
        // Only the last item, which has the longest delay and lands last, shows the continue
        // prompt, so dismissal waits for the whole batch.
        if (last)
        {
            target.RunAction(new MTSequence(
				new MTDelayTime(delayTime), 
				act1, 
				act2, 
				act3,
                new MTCallFunc(() => {
                    this.continueView.SetActive(true);
				})));
        }
        else
        {
            target.RunAction(new MTSequence(
				new MTDelayTime(delayTime), 
				act1, 
				act2,
				act3));
        }
	}

	private void HideAwardItems ()
	{
		// Input is ignored until the continue prompt is visible, and hiding the prompt first
		// blocks repeated clicks on the same batch.
		if (! this.continueView.gameObject.activeSelf) return;
		
		this.continueView.SetActive(false);


		// For a skin batch, the effect's finish callback moves on to the next batch, and
		// ResetAwardItems detaches it again.
		if (this._currUIElementEffect != null)
		{
			this._currUIElementEffect.HideAnim();
			this._currUIElementEffect.actionFinishCallback += HideAwardItemsFinishCallback;
		}
		else
		{
            _data.ClearDelayInfo();

		    // The last diamond to land advances the batch from its fly callback. Without any
		    // diamond, the batch advances right away.
		    bool hasFlyToFinishCallbackAction = false;
		    int flyingDiamonds = 0;

            foreach (SystemAwardItemView item in this._items)
			{
                FlyProp fp = item.GetComponentInChildren<FlyProp>();
                if (fp.item.type == SysteItemType.Diamond)
			    {
			        hasFlyToFinishCallbackAction = true;
			        flyingDiamonds++;
                    // Each diamond view stays visible until its own flight ends; with two
                    // diamonds, the counter goes 2, 1, 0, and only the step to 0 advances.
                    fp.Fly(delegate()
                    {
                        item.gameObject.SetActive(false);
                        if (--flyingDiamonds == 0) this.HideAwardItemsFinishCallback(false);
                    }, null);
                }
			    else
			    {
                    // Other items start flying, and their views are hidden at once without
                    // waiting.
                    fp.Fly();
                    item.gameObject.SetActive(false);
                }
			}
		    if (!hasFlyToFinishCallbackAction)
		    {
		        HideAwardItemsFinishCallback(false);
		    }
		}
	}

	private void HideAwardItemsFinishCallback (bool interrupt)
	{
		// An interrupted effect leaves the batch as it is and does not advance.
		if (! interrupt) {
			this.ResetAwardItems();
			this.ShowAwardItems();
		}
	}
		

	public override bool CanEscape()
	{
		// Escape, overlay clicks and main-content clicks all share HideAwardItems, so each does
		// nothing until the prompt shows.
		if (! base.CanEscape()) return false;
		this.HideAwardItems();
		return true;
	}
	
	public override void BoxOverlayClick()
	{
		this.HideAwardItems();
	}
	
	public void OnMainContentClick (GameObject ob)
	{
		this.HideAwardItems();
	}
}
