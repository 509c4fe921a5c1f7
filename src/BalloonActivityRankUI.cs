using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ranking page of the balloon popup: the player's place and bombs. Showing it records the rank as
/// seen, so the map pops the panel up again only when the rank improves.
/// </summary>
public class BalloonActivityRankUI : MonoBehaviour {

    public Text rankLabel;
    public Text bombCountLabel;

    BalloonActivityUserModel _userModel;

    public void Show() {
        this.gameObject.SetActive(true);

        this._userModel = MTUnity.Singleton<ActivityManager>.Instance.GetUserModel<BalloonActivityUserModel>(ActivityType.DailyEvent_Balloon_A);
        if (this._userModel != null) {
            this._userModel.RefreshRankList();
            this.rankLabel.text = this._userModel.selfRankListItemData.rank.ToString();
            this.bombCountLabel.text = this._userModel.bombCount.ToString();
            this._userModel.lastShownRank = this._userModel.selfRankListItemData.rank;
        }
    }

    /// <summary>
    /// Called once the slide-in curve has finished; the page has no entrance animation.
    /// </summary>
    public void OnShown() {
    }
}
