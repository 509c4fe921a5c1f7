/*
 * Level reward panel that plays an ice-cream Spine animation for the current food count. At counts
 * 2, 5, 9 and 15 it lays out the controller's currAwards as flying rewards; at other counts it
 * hides the parent UILevelReward. Tapping releases the controller's display delays, flies each
 * reward and hides the panel 0.5s after the last one lands. The step is reread from the
 * controller's user model on every access and is 0 when there is none.
 */
using UnityEngine;
using System.Collections.Generic;
using MTUnity;
using MTUnity.Actions;
using CinemaDirector;
using MTUnity.Utils;

public class FoodTruckActivityLvRewardUI : MonoBehaviour
{
	private int CurStep
	{
		get
		{
			if(CurUserModel != null)
			{
				return CurUserModel.foodCount;
			}
			return 0;
		}
	}

	private FoodTruckActivityController CurController
	{
		get
		{
			var controller = Singleton<ActivityManager>.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_A, false);
			if(controller == null)
			{
				return null;
			}
			return controller;
		}
	}

	private FoodTruckActivityUserModel CurUserModel
	{
		get
		{
			if(CurController != null)
			{
				return CurController.GetUserModel<FoodTruckActivityUserModel>();
			}
			return null;
		}
	}

    /// <summary>
    /// Example: at count 5 the strike animation is "strike_4" and the spawn animation is "4_5".
    /// </summary>
    private string CurStepStrikeAnimName {
        get {
            return string.Format("strike_{0}", CurStep - 1);
        }
    }

    private string CurStepSpawnAnimName
    {
        get
        {
            return string.Format("{0}_{1}", CurStep - 1, CurStep);
        }
    }

	public Spine.Unity.SkeletonGraphic _iceCream;

	List<Transform> _rewardTrans;
	Transform _rewardPivot;
	int _flyPropCount;

	UILevelReward _uiLevelReward;
	public UILevelReward UILevelReward
	{
		get
		{
			if(_uiLevelReward == null)
			{
				_uiLevelReward = this.transform.GetComponentInParent<UILevelReward>();
			}

			return _uiLevelReward;
		}
	}

    void Start()
	{
        // Loops the strike animation on track 0; OnClickPlay plays the spawn animation once on
        // track 1.
        _iceCream.AnimationState.SetAnimation(0, CurStepStrikeAnimName, true);
	}

	public void OnClickPlay()
	{
        _iceCream.AnimationState.SetAnimation(1, CurStepSpawnAnimName, false);
		SoundManager.Instance.PlayIceCreanDrop();
        // The rewards appear 2.8 seconds after play is pressed.
        this.gameObject.RunActions(
			new MTDelayTime(2.8f),
            new MTCallFunc(ShowReward)
		);
	}

	void ShowReward()
	{
        if(CurStep == 2 || CurStep == 5 || CurStep == 9 || CurStep == FoodTruckActivityController.MAX_FOOD_COUNT)
		{
			var awards = CurController.currAwards;
			// The pivot child is chosen by step, for example RewardPivot9, and TargetTrans is
			// reparented under the Spine object.
			_rewardPivot = transform.Find(string.Format("IceCreamSpine/RewardPivot{0}", CurStep));
			Transform targetTrans = transform.Find("TargetTrans");
            targetTrans.SetParent(_iceCream.transform);

            SoundManager.Instance.PlayIceCreanRewardFlyIn();
			// Only once the rewards are laid out does the panel accept taps and show the continue
			// text.
			_rewardTrans = MiscUtils.CreateGiftRewards(awards, _rewardPivot, targetTrans, () =>
			{
				gameObject.AddComponent<UnityEngine.UI.UIRaycast>();
				EventTriggerListener.Get(gameObject).onClick = OnClickReward;
				UILevelReward.ShowContinueText(true);
			});
		}
        else
        {
            Hide();
        }
	}

	public void OnClickReward(GameObject obj)
	{
		// The handler unsubscribes first, so a second tap does not fly the rewards again.
		EventTriggerListener.Get(gameObject).onClick -= OnClickReward;
		UILevelReward.ShowContinueText(false);

		if(_rewardTrans != null)
		{
			UserInfo.Current.energyPropertyView.RemoveDelayInfo(CurController.currEnergyDelayInfo);
			UserInfo.Current.goldPropertyView.RemoveDelayInfo(CurController.currGoldDelayInfo);

			for(int i = 0; i < _rewardTrans.Count; i++)
			{
				// The index is copied so each pair of callbacks refers to its own reward entry.
				int index = i;
				FlyProp fp = _rewardTrans[index].GetComponentInChildren<FlyProp>();
				fp.Fly(
					() =>
					{
						_rewardTrans[index].gameObject.SetActive(false);
					},
					() =>
					{
						// Counts landed rewards; the panel hides only after all of them have
						// landed.
						_flyPropCount++;
						if(_flyPropCount == _rewardTrans.Count)
						{
                            gameObject.RunActions(new MTDelayTime(0.5f), new MTCallFunc(Hide));
						}
					}
				);
            }
		}
    }

    void Hide()
    {
        UILevelReward.Hide();
    }
}
