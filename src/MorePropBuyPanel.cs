/*
 * Shows a purchase popup for one start prop or in-game prop, paid with the user's cash.
 * OnShowEffectStart reads the PropBuyInfo from the popup data, looks up the pay item, and fills in
 * the icon and texts. OnBuyItem then either sends the player to the diamond shop or spends cash
 * and grants the item. Every exit closes through HideMorePropBuyBox, and only Normal-way hides
 * notify the level controller afterward.
 */
using UnityEngine;
using UnityEngine.UI;
using MTUnity;
using MTUnity.Utils;

public class MorePropBuyPanel : PopupPanel
{
	// Text components.
	public UITextLanguagePropNameBuyTry titleText;
	public UITextLanguagePropDes desText;
	public Text numText;
	public Text buttonText;
	public UITextLanguagePropNameBuy buyName;
	
	public Image icon; // real icon image.

	/// <summary>
	/// Both are set in OnShowEffectStart, so OnBuyItem and OnClose rely on the panel having been
	/// shown first.
	/// </summary>
	private PropBuyInfo _info;
	private PropItem _propPayItem;

	public void OnBuyItem ()
	{
		// step 1, buy check.
		UserModel user = MTUnity.Singleton<GameManager>.Instance.User;
		// The check is strictly greater, so a price equal to the cash is affordable: price 900
		// with 600 cash goes to the shop, while price 600 with 600 cash buys.
		if (this._propPayItem.price > user.Cash) {
			// need 钻石.
			PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, this._info, typeof(MorePropBuyPanel), "Coins"), false);

			// hide this.
			PopupPanelManager.Current.HideMorePropBuyBox(this, this._info, PopupPanelWayType.Recover, PopupPanelCloseType.Goto);
		}
		else {
			// step 2, reduce cash.
			// Operate cash.
			string skuId = UserModel.GetSystemId((SysteItemType)(this._propPayItem.type), this._propPayItem.id);
			// The sku id passed with the cash deduction is built from the pay item's type and id.
			user.ReduceCash(this._propPayItem.price, UseCashSourceType.PropBuy, skuId.ToString());

			// step 3, add to prop.
			if (this._propPayItem.type == (int)SysteItemType.StartProp) {
				// The granted count is the pay item's num; a StartProp type goes to AddStartProp,
				// and every other type goes to AddProp.
				user.AddStartProp((StartPropType)(this._propPayItem.id), this._propPayItem.num, TrackGotSource.PropBuyBox);
			}
			else {
				user.AddProp((PropsType)(this._propPayItem.id), this._propPayItem.num, TrackGotSource.PropBuyBox);
			}
			// end. close the more prop buy panel.
			PopupPanelManager.Current.HideMorePropBuyBox(this, this._info, PopupPanelWayType.Normal, PopupPanelCloseType.OK);
		}
	}

	public void OnClose ()
	{
		PopupPanelManager.Current.HideMorePropBuyBox(this, this._info, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
	}
	
	public override bool CanEscape()
	{
		// When the base refuses, the panel stays open; otherwise Escape acts like the close
		// button.
		if (! base.CanEscape()) {
			return false;
		}
		this.OnClose();
		return true;
	}

	protected override void OnShowEffectStart ()
	{
		base.OnShowEffectStart();
		//---
		this._info = this._popupPanelAnimInfo.data as PropBuyInfo;
		
		this._propPayItem = PropConfig.Current.GetPropPayItem(this._info.id, this._info.type);
		this.numText.text = this._propPayItem.num.FormatXNum();
		LangConfig lcs = LangConfig.Current;
		this.buttonText.text = this._propPayItem.price.FormatNum(6);

		string imageName = string.Empty;
		// This branches on the info's type, not the pay item's. An unknown type only logs an
		// error, leaving the icon sprite and prop texts as they were.
		if (this._info.type == (int)SysteItemType.StartProp) {
			StartPropType sPType = (StartPropType)(this._info.id);
			this.icon.sprite = AssetUtility.CreateStartPropImage(sPType);
			imageName = lcs.GetLangByKey("startProp.name." + sPType, new object[0]);
			this.desText.SetProp(sPType);
			this.buyName.SetProp(sPType);
			this.titleText.SetProp(sPType);
		}
		else if (this._info.type == (int)SysteItemType.Prop) {
			PropsType pPType = (PropsType)(this._info.id);
			this.icon.sprite = AssetUtility.CreateGamePropImage(pPType);
			imageName = lcs.GetLangByKey("gameProp.name." + pPType, new object[0]);
			this.desText.SetProp(pPType);
			this.buyName.SetProp(pPType);
			this.titleText.SetProp(pPType);
		}
		else {
			MTDebug.LogError("[MorePropBuyBox] init info = " + this._info.DebugLog());
		}
		this.icon.SetSizeAsSpriteNativeSize();
	}

	protected override void OnHideEffectDone ()
	{
		base.OnHideEffectDone();
		//---
		if (this._popupPanelAnimInfo.wayType == PopupPanelWayType.Normal) {
			LevelController.Current.OnMorePropBuyBoxHide();
		}
	}
}
