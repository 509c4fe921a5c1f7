/*
 * Shows the coin reward for a watched video task with a count-up animation, then flies the reward
 * to the player and closes. On show, it registers for the ads button hide event and shows the
 * collect button when the ads button is hidden. It then starts a delayed coin animation. While
 * that animation runs, or after a reward has been claimed, escape and collect calls are ignored.
 * RewardAndClose flies the reward and hides the box. RewardWatchAnother flies it and leaves the
 * box open, restoring the number text afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MTUnity;
using MTUnity.Actions;
using MTUnity.Utils;
using System.Collections;
using Random = UnityEngine.Random;
using Spine.Unity;
using Spine;

public class VideoAdsRewardBox : PopupPanel
{
    [SerializeField]
    private FlyProp _flyProp;
    [HideInInspector]
    public bool blockEvent = false;

    [SerializeField]
    private AdsButtonTaskReward _adsButton;
    [SerializeField]
    private GameObject _collectButton;
    [SerializeField]
    private Text _numText;

    [SerializeField]
    private SkeletonGraphic _coinAnim;
    [SerializeField]
    private GameObject _coinImg;

    [HideInInspector]
    public bool inAnimationIsPlaying = false;

    /// <summary>
    /// Returns true without acting while the intro is running or a reward is in flight. Otherwise
    /// it rewards and closes, if the base panel allows escape.
    /// </summary>
    public override bool CanEscape()
    {
        if (inAnimationIsPlaying)
        {
            return true;
        }
        if(blockEvent){
            return true;
        }
        if(!base.CanEscape()){
            return false;
        }
        RewardAndClose();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _coinImg.SetActive(false);
        blockEvent = false;
        // Registered on each show and unregistered in OnHideEffectStart, so the handler only
        // reacts while the box is open.
        EventManager.RegisterEvent("ADS_BUTTON_HIDE",OnRewardBoxAdsButtonHide);

        _adsButton.CheckVisibleAndSetActive(true);
        // The collect button appears only when the ads button did not activate.
        _collectButton.SetActive(!_adsButton.gameObject.activeSelf);
        _numText.text = VideoAdsConfig.Current.taskCoinsReward.ToString();


        DelayPlayCoinAnim();
    }

    public void HideCoinAndNum(){
        _coinImg.SetActive(false);
        _numText.gameObject.SetActive(false);
        _coinAnim.gameObject.SetActive(false);
    }

    public void DelayPlayCoinAnim(){
        StartCoroutine(DelayPlayCoinAnimInner(0.2f));
    }

    /// <summary>
    /// After the delay, the text counts up in ten 0.04 s steps, with alpha rising with the
    /// fraction. For example, a reward of 25 shows 2, 5, 7 … 25, since each value is truncated to
    /// an int.
    /// </summary>
    IEnumerator DelayPlayCoinAnimInner(float delay){
        inAnimationIsPlaying = true;

        _coinImg.SetActive(false);
        _numText.gameObject.SetActive(false);
        _coinAnim.gameObject.SetActive(false);

        yield return new WaitForSeconds(delay);
        _numText.gameObject.SetActive(true);
        _coinAnim.gameObject.SetActive(true);


        _coinAnim.Skeleton.PoseWithAnimation("in",0f);
		_coinAnim.AnimationState.SetAnimation(0, "in", false);
		_coinAnim.AnimationState.AddAnimation(0, "still", true, 0f);

        float gapTime = 0.04f;//每次跳动的时间
        float upgradeTimes = 10;//总共跳数次数  


        {
            for (int i = 0; i < upgradeTimes; i++)
            {
                var percentage = (i + 1) * 1f / upgradeTimes;
                _numText.text = ((int)(VideoAdsConfig.Current.taskCoinsReward * percentage)).ToString();
                _numText.color = new Color(_numText.color.r,_numText.color.g,_numText.color.b,percentage);
                yield return new WaitForSeconds(gapTime);
            }
        }
        inAnimationIsPlaying = false;
 	}	

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
    }

    protected override void OnHideEffectStart()
    {
        EventManager.UnregisterEvent("ADS_BUTTON_HIDE",OnRewardBoxAdsButtonHide);
    }

    void OnRewardBoxAdsButtonHide(){
        if(gameObject != null && gameObject.activeInHierarchy){
            _collectButton.SetActive(true);
        }
    }

    /// <summary>
    /// blockEvent is set before the fly starts so that a second tap or escape cannot grant the
    /// reward twice. It is reset only in OnShowEffectStart.
    /// </summary>
    public void RewardAndClose(){
        if(inAnimationIsPlaying){
            return;
        }
        if(IsShowingOrHiding()){
            return;
        }
        if(blockEvent){
            return;
        }
        blockEvent = true;

        _coinImg.SetActive(true);
        // Pending delayed values on the gold view are cleared before the fly.
        UserInfo.Current.goldPropertyView.ClearDelayValues();

        _flyProp.item.type = SysteItemType.Diamond;
        _flyProp.item.num = VideoAdsConfig.Current.taskCoinsReward;

        _coinAnim.AnimationState.SetAnimation(0, "out", false);

        _flyProp.Fly(()=>{
            _coinImg.SetActive(false);
            _numText.gameObject.SetActive(false);
            PopupPanelManager.Current.HideVideoAdsRewardBox(this);
        },null);
    }

    /// <summary>
    /// Unlike RewardAndClose, this skips the guards and does not set blockEvent. The second
    /// callback runs flyOver and then resets the number text for the next reward.
    /// </summary>
    public void RewardWatchAnother(System.Action flyOver){

        _coinImg.SetActive(true);
        UserInfo.Current.goldPropertyView.ClearDelayValues();

        _flyProp.item.type = SysteItemType.Diamond;
        _flyProp.item.num = VideoAdsConfig.Current.taskCoinsReward;

        _coinAnim.AnimationState.SetAnimation(0, "out", false);

        _flyProp.Fly(()=>{
                _coinImg.SetActive(false);
                _numText.gameObject.SetActive(false);
            },()=>{
                flyOver();
                _numText.text = VideoAdsConfig.Current.taskCoinsReward.ToString();
            });
    }
}
