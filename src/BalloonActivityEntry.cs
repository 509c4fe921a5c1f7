/*
 * Map entry button for the balloon activity. UpdateView builds one of two prefab icons by period:
 * period 2 gets a countdown and bomb count text, other periods get a progress bar. It then shows
 * or hides the entry. ShowBombCount first displays the pre-award count, and PlayBombSpine pauses
 * the activity controller while a "+N" Spine plays. On completion the bar tweens to the real count
 * and the controller resumes, either at once or when the tween ends. isPlayingAnim stays true
 * through that whole sequence.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BalloonActivityEntry : ActivityEntry {
    public static BalloonActivityEntry Instance { get; private set; }
	public RectTransform content;

    Text timeLabel;
	GameObject icon1;
    GameObject icon2;

	BalloonActivityUserModel _userModel;

	ProgressBar _pbr;
	Text _pbrText;

	Spine.Unity.SkeletonGraphic _bombSpine;
	Text _bombSpineTxt;
	Text _bombCountText;

    /// <summary>
    /// Minus one means the first Update in the Started status writes the label, unless timeLeft is
    /// exactly -1.
    /// </summary>
    double _lastTimeLeft = -1;

    protected override void Awake() {
        base.Awake();
        Instance = this;
    }

	public void UpdateView() {
		this.isPlayingAnim = false;

        IActivityController _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
		if (_controller != null) {
            this._userModel = _controller.GetUserModel<BalloonActivityUserModel>();

			// Icons are only built or swapped once resources are ready; otherwise any existing
			// icon is left as it is.
			if (_controller.IsResReady) {
                if(this._userModel.period == 2) {
                    if (this.icon1 != null) {
                        // Removes the other period's icon first, so at most one icon sits under
                        // content. Unity's overloaded null check then treats the destroyed field
                        // as null.
                        DestroyImmediate(icon1, true);
                    }

                    if (this.icon2 == null) {
                        this.icon2 = Instantiate(MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus2.prefab"));
                        // Only the period-2 icon has a countdown label. Update skips the countdown
                        // whenever timeLabel is null or was destroyed with icon2.
                        this.timeLabel = icon2.transform.Find("Icon/Time").GetComponent<Text>();
						this._bombCountText = icon2.transform.Find("Icon/Text").GetComponent<Text>();
						this._bombSpine = icon2.transform.Find("BombSpine").GetComponent<Spine.Unity.SkeletonGraphic>();
                        this._bombSpine.gameObject.SetActive(false);
						this._bombSpineTxt = icon2.transform.Find("BombSpineText").GetComponent<Text>();
                        this._bombSpineTxt.gameObject.SetActive(false);

                        this.icon2.transform.SetParent(this.content);
                        this.icon2.transform.localScale = Vector3.one;
                        this.icon2.transform.localPosition = Vector3.zero;
                        this.icon2.transform.localEulerAngles = Vector3.zero;

                        // Re-initialised after a new icon is parented, so the highlight button
                        // targets the freshly built image.
                        this.content.GetComponent<HighLightButton>().InitTargetImage();
                    }

                    this.icon2.SetActive(true);
				}
                else {
                    if (this.icon2 != null) {
                        DestroyImmediate(icon2, true);
                    }

                    if (this.icon1 == null) {
                        this.icon1 = Instantiate(MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus1.prefab"));
						this._bombSpine = icon1.transform.Find("BombSpine").GetComponent<Spine.Unity.SkeletonGraphic>();
                        this._bombSpine.gameObject.SetActive(false);
						this._bombSpineTxt = icon1.transform.Find("BombSpineText").GetComponent<Text>();
                        this._bombSpineTxt.gameObject.SetActive(false);

						this._pbr = this.icon1.GetComponent<ProgressBar>();
						this._pbrText = this.icon1.transform.Find("Icon/ProgressText").GetComponent<Text>();
						// The bar's maximum is the base award bomb count from the current config.
						this._pbr.MaxValue = BalloonActivityConfig.Current.baseAwawrdBombCount;

                        this.icon1.transform.SetParent(this.content);
                        this.icon1.transform.localScale = Vector3.one;
                        this.icon1.transform.localPosition = Vector3.zero;
                        this.icon1.transform.localEulerAngles = Vector3.zero;

                        this.content.GetComponent<HighLightButton>().InitTargetImage();
                    }
                    
                    this.icon1.SetActive(true);
                }
			}

            if (MTUnity.Singleton<ActivityManager>.Instance.GetIsShowMapEntry(this.GetActivityType())) {
                // Hides the entry when the icon for its period has not been built yet.
                if ((this._userModel.period != 2 && this.icon1 == null) || (this._userModel.period == 2 && this.icon2 == null)) {
                    Hide(false);
                } else {
                    Show();
                }
            } else {
                Hide(false);
            }
		}
	}


	public void ShowBombCount(int bombAdd) {
        this.isPlayingAnim = false;

		// A positive bombAdd triggers the animated path; zero or a negative value just writes the
		// current count.
		bool isPlaySpine = bombAdd > 0;

		if (isPlaySpine) {
			if (this._pbr != null) {
                // Shows the count before the award. For example, with bombCount 7 and bombAdd 3,
                // the bar and text show 4, then the Spine reveals "+3" and completion moves them
                // to 7.
                this._pbr.SetValueImmedia(this._userModel.bombCount - bombAdd);
                this._pbrText.text = string.Format("<color=#009933>{0}</color>/{1}", this._userModel.bombCount - bombAdd, this._pbr.MaxValue);
			}

			if (this._bombCountText != null) {
                this._bombCountText.text = (this._userModel.bombCount - bombAdd).ToString();
			}

			this.PlayBombSpine(bombAdd);
		} else {
			if (this._pbr != null) {
                this._pbr.SetValueImmedia(this._userModel.bombCount);
                this._pbrText.text = string.Format("<color=#009933>{0}</color>/{1}", this._userModel.bombCount, this._pbr.MaxValue);
			}

			if (this._bombCountText != null) {
				this._bombCountText.text = this._userModel.bombCount.ToString();
			}
		}
	}

	void PlayBombSpine(int bombAdd) {
		this.isPlayingAnim = true;

        IActivityController _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
        if (_controller != null) {
			// Pausing the controller makes OnClick ignore clicks, since it requires !IsPaused. The
			// resume comes from OnBombSpineComplete or OnPbrTweenComplete.
			_controller.Pause();
        }
        
		this._bombSpineTxt.gameObject.SetActive(true);
		this._bombSpineTxt.text = "+" + bombAdd;

		this._bombSpine.gameObject.SetActive(true);
		// Clearing leftover completion state and tracks restarts "strike" from the beginning even
		// if a previous play was still running.
		this._bombSpine.AnimationState.ResetComplete();
		this._bombSpine.AnimationState.ClearTracks();
		this._bombSpine.AnimationState.Complete += this.OnBombSpineComplete;
		this._bombSpine.AnimationState.SetAnimation(0, "strike", false);

		// A breathe pulse with zero travel on the content, starting after 0.8 seconds and lasting
		// 0.5 seconds, played once.
		CurveTemplate _breath = AssetUtility.CreateCurveTemplate("button_Breathe");
        _breath.target = this.content;
		_breath.info.distanceX = 0;
		_breath.info.distanceY = 0;
		_breath.info.duration = 0.5f;
		_breath.info.loop = false;
		_breath.info.delay = 0.8f;
		_breath.isExecute = true;
	}

	void OnBombSpineComplete(Spine.TrackEntry trackEntry) {
		this._bombSpine.AnimationState.Complete -= this.OnBombSpineComplete;

		this._bombSpineTxt.gameObject.SetActive(false);
		this._bombSpine.gameObject.SetActive(false);

		if (this._pbr != null) {
            // The tween target is capped at MaxValue but the text is not. For example, a bombCount
            // of 12 with a max of 10 fills the bar and reads 12/10.
            this._pbr.SetValueTween(Mathf.Min(this._userModel.bombCount, this._pbr.MaxValue), OnPbrTweenComplete);
            this._pbrText.text = string.Format("<color=#009933>{0}</color>/{1}", this._userModel.bombCount, this._pbr.MaxValue);
		} else {
			this.isPlayingAnim = false;

            IActivityController _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
            if (_controller != null) {
                _controller.Resume();
            }
		}

		if (this._bombCountText != null) {
			this._bombCountText.text = this._userModel.bombCount.ToString();
		}
	}

	/// <summary>
	/// The controller resumes right away, but isPlayingAnim stays true for another 0.5 seconds
	/// through the coroutine.
	/// </summary>
	void OnPbrTweenComplete() {
		this.ResumeActivity();
        this.StartCoroutine(this.AfterPbrTweenComplete());
	}

    void ResumeActivity() {
        // Checks the manager instance because this also runs from OnDestroy, when the manager may
        // already be gone.
        if (MTUnity.Singleton<ActivityManager>.Instance != null) {
            IActivityController _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
            if (_controller != null) {
                _controller.Resume();
            }
        }
    }

    IEnumerator AfterPbrTweenComplete() {
        yield return new WaitForSeconds(0.5f);
		this.isPlayingAnim = false;
	}

	protected override void Update() {
        base.Update();

        if (this.timeLabel != null) {
            var _status = MTUnity.Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.DailyEvent_Balloon_A);
            // The countdown only updates while the activity status is Started; otherwise the label
            // keeps its last text.
            if (_status == ActivityStatus.Started && this._lastTimeLeft != this._userModel.timeLeft) {
                this.timeLabel.text = UserInfo.FormatUnlimitedTime((int)this._userModel.timeLeft);
                this._lastTimeLeft = this._userModel.timeLeft;
            }
        }
	}

    public override void OnClick() {
        base.OnClick();

        IActivityController _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
        // Clicks are ignored while the controller is paused, when there is no model, or during
        // period 1.
        if (_controller != null && !_controller.IsPaused() && this._userModel != null && this._userModel.period != 1) {
            PopupPanelManager.Current.ShowBalloonActivityMainUI(false);
            // Period 0 is tracked with the codes "0","1", and period 2 with "1","4". Both send the
            // rank, time left and config Id.
            if (this._userModel.period == 0) {              
                Tracker.Instance.TrackBalloonPanel("0","1", this._userModel.selfRankListItemData.rank.ToString(), this._userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());
            }else  {
                Tracker.Instance.TrackBalloonPanel("1", "4", this._userModel.selfRankListItemData.rank.ToString(), this._userModel.timeLeft.ToString(),_controller.GetConfig().Id.ToString());
            }           
        }       
    }

    /// <summary>
    /// Resumes the controller so that destroying the entry mid-animation does not leave the
    /// activity paused.
    /// </summary>
    void OnDestroy() {
		this.ResumeActivity();
		this.isPlayingAnim = false;
    }

    public override ActivityType GetActivityType() {
        return ActivityType.DailyEvent_Balloon_A;
    }

    
}
