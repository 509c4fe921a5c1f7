/*
 * Describes one popup request: the panel type and url, how the panel is shown, the payload passed
 * to it, tracking values, and a callback run once the panel has loaded.
 */
using System;

public class PopupPanelAnimInfo {
	public string url = string.Empty;
	public Type popupPanelType;
	public PopupPanelWayType wayType;
	public object data;

	// 用于统计的简易缩写变量字段.
	public PopupPanelType trackV1;
	public string trackV4 = string.Empty;
	public int trackV3;

	public Action<PopupPanel> onLoadDone;
	//---
	public void InvokeOnLoadDone (PopupPanel panel)
	{
		// The callback runs at most once per assignment, because it is cleared after the call.
		if (this.onLoadDone != null) {
			this.onLoadDone(panel);
			// clear up the callback.
			this.onLoadDone = null;
		}
	}

	// override ToString function.
	public override string ToString ()
	{
		return string.Format("PopupPanelAnimInfo: popupPanelType = {0}, url = {1}, wayType = {2}, data = {3}, trackV1 = {4}, trackV3 = {5}, trackV4 = {6}, onLoadDone = {7}", this.popupPanelType, 
                                this.url, this.wayType, this.data, this.trackV1, this.trackV3, this.trackV4, this.onLoadDone);
	}
}
