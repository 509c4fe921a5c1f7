/*
 * Runs a timed in-game activity on top of server config and a per-user model that each subclass
 * supplies, keeping that model's start time, last refresh time and remaining seconds.
 * SetUserModelData feeds UpdateStatus, which checks the player's level and tasks and asks the
 * asset bundle manager whether the activity's bundles are present. If they are missing it
 * downloads them; if they are present and a map scene is active it either starts the activity or
 * recomputes timeLeft. Download completion arrives as an event, counts down the missing bundles,
 * broadcasts EVT_AB_DOWNLOAD_COMPLETE and runs UpdateStatus again. Refresh takes elapsed seconds,
 * counts timeLeft down and closes the activity when it reaches zero.
 */
using System;
using System.IO;
using MTUnity;
using MTUnity.Utils;
using UnityEngine;

public abstract class ActivityController : IActivityController
{
	private ActivityConfig _config = new ActivityConfig();

	public const string EVT_AB_DOWNLOAD_COMPLETE = "ActivityController.EVT_AB_DOWNLOAD_COMPLETE";

	public const string FB_HEAD_PORTRAIT_AB_NAME = "facebookheadportrait.ab";

	public const string FB_HEAD_PIC_PATH_TEMPLETE = "Assets/Art/AbResources/Activity/FacebookHeadPortrait/{0}.png";

	/// <summary>
	/// Static and shared by every controller: InitFBHeadPicPathes fills it once and never rebuilds
	/// it while it is non-null.
	/// </summary>
	public static string[] FB_HEAD_PIC_PATHES = null;  // [k5_portrait.png, k8_portrait.png, ...]


	/// <summary>
	/// Cached from GetABNames on the first UpdateStatus. DownloadAB and the download event handler
	/// iterate it, so they rely on UpdateStatus having run first.
	/// </summary>
	private string[] _abNames = null;
	private bool _isDownloadingRes = false;

	/// <summary>
	/// Fractional seconds carried between Refresh calls until they add up to a whole second.
	/// </summary>
	private float _deltaBuff = 0.0f;

	private bool _isPaused = false;

	private bool _isActivityABReady = false;
	public virtual bool IsResReady { get { return _isActivityABReady; } }

	public virtual bool HasMapEntry { get { return true; } }

	public virtual bool HasLvBtnDeco { get { return true; } }

	/// <summary>
	/// Bundles still awaited. DownloadAB sets it and each matching completion event lowers it by
	/// one.
	/// </summary>
	private int _missingABCount;

	public ActivityConfig GetConfig()
	{
		return _config;
	}

	public abstract void Init();

	public abstract string[] GetABNames();

	public virtual string GetActivityName()
	{
		return GetActivityType().ToString();
	}

	public abstract ActivityType GetActivityType();

	/// <summary>
	/// 配置信息只存储，等待在Opened状态再真正初始化对应的资源
	/// </summary>
	/// <param name="data"></param>
	public virtual void SetConfigData(MTJSONObject data)
	{
		_config.DeserializeFromJson(data);

		string openTime = TimeUtil.FromUTCTimestamp(_config.OpenTime).ToLocalTime().ToShortDateString() + " " + TimeUtil.FromUTCTimestamp(_config.OpenTime).ToLocalTime().ToLongTimeString();
		string closeTime = TimeUtil.FromUTCTimestamp(_config.CloseTime).ToLocalTime().ToShortDateString() + " " + TimeUtil.FromUTCTimestamp(_config.CloseTime).ToLocalTime().ToLongTimeString();
	}

	public abstract ActivityUserModel GetUserModel();

	public virtual void SetUserModelData(MTJSONObject data, long serverTime)
	{
		GetUserModel().DeserializeFromJson(data);

		UpdateStatus();
	}

	protected virtual void UpdateStatus()
	{
		if (_abNames == null)
		{
			_abNames = GetABNames();
		}
		// Readiness is recomputed on every call from the bundles actually present, not kept from
		// an earlier download.
		_isActivityABReady = !Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, _abNames);

		// Further work needs all of these: the activity is not closed, a user is loaded, and the
		// start condition passes.
		if (GetUserModel().isClosed == false)
		{
			if (Singleton<GameManager>.Instance.User != null)
			{
				if (GetIsStartConditionPassed())
				{
					if (IsResReady)
					{
						foreach (string abName in _abNames)
						{
							if (abName == FB_HEAD_PORTRAIT_AB_NAME)
							{
								// 初始话所有fb头像片図路径
								string abPath = "d-" + abName;
								// The "d-" prefixed name is the bundle file looked up under the
								// local Current folder. The download handler also accepts this
								// prefix.
								InitFBHeadPicPathes(abPath);
								break;
							}
						}

						if (Singleton<GameManager>.Instance.IsActiveMapScene())
						{
							long utcNow = TimeUtil.GetUTCTimestamp(true);
							// A startTime of 0 means not yet started. Starting happens only while
							// now lies in [OpenTime, CloseTime).
							if (GetUserModel().startTime == 0)
							{
								if (_config.OpenTime <= utcNow && _config.CloseTime > utcNow)
								{
									// 给活动UserModel赋值
									GetUserModel().startTime = utcNow;
									GetUserModel().lastRefreshTime = utcNow;
									// Duration is in minutes. A non-negative value gives each user
									// a fixed countdown, e.g. 30 becomes 1800 seconds. A negative
									// value means the activity runs until CloseTime.
									if (_config.Duration >= 0)
									{
										GetUserModel().timeLeft = _config.Duration * 60;
									}
									else
									{
										GetUserModel().timeLeft = _config.CloseTime - GetUserModel().startTime;
									}

									Start();
									string startTime = TimeUtil.FromUTCTimestamp(TimeUtil.GetUTCTimestamp()).ToLocalTime().ToShortDateString() + " " + TimeUtil.FromUTCTimestamp(TimeUtil.GetUTCTimestamp()).ToLocalTime().ToLongTimeString();
								}
							}
							else
							{
								// lastRefreshTime never moves backwards, even if the clock reads
								// earlier than the stored value.
								GetUserModel().lastRefreshTime = Math.Max(GetUserModel().lastRefreshTime, utcNow);

								if (_config.Duration >= 0)
								{
									// Full duration minus the time elapsed since start; Math.Min
									// keeps timeLeft from growing. Example: Duration 30, start
									// 1000, lastRefresh 1600 gives 1800-600=1200, but a stored
									// 1100 stays 1100.
									GetUserModel().timeLeft = Math.Min(GetUserModel().timeLeft, _config.Duration * 60 - (GetUserModel().lastRefreshTime - GetUserModel().startTime));
								}
								else
								{
									GetUserModel().timeLeft = _config.CloseTime - GetUserModel().lastRefreshTime;
								}
								if (GetUserModel().timeLeft < 0)
								{
									GetUserModel().timeLeft = 0;
								}
								string timeLeft = UserInfo.FormatUnlimitedTime((int)GetUserModel().timeLeft);

								string currTime = TimeUtil.FromUTCTimestamp(TimeUtil.GetUTCTimestamp()).ToLocalTime().ToShortDateString() + " " + TimeUtil.FromUTCTimestamp(TimeUtil.GetUTCTimestamp()).ToLocalTime().ToLongTimeString();
							}
						}
					}
					else
					{
						// On success the completion path calls UpdateStatus again, and this time
						// the resource branch is taken.
						DownloadAB();
					}
				}
			}
		}
	}

	public virtual void UpdateLvBtnDecoStatus()
	{
	}

	/// <summary>
	/// Returns null instead of throwing when the model is not of type T.
	/// </summary>
	public T GetUserModel<T>() where T : ActivityUserModel
	{
		if (GetUserModel() is T)
			return (T)GetUserModel();
		return null;
	}

	/// <summary>
	/// 活动总状态（列表中使用，受服务器时间影响）
	/// </summary>
	/// <returns></returns>
	public virtual ActivityStatus GetActivityStatus()
	{
		// The order of checks matters: closed wins, then not started (Opened), then completed,
		// then time up. A completed activity with timeLeft 0 therefore reports Completed.
		if (GetUserModel().isClosed == true)
		{
			return ActivityStatus.Closed;
		}
		if (GetUserModel().startTime == 0)
		{
			return ActivityStatus.Opened;
		}
		if (GetUserModel().isCompleted == true)
		{
			return ActivityStatus.Completed;
		}
		if (GetUserModel().timeLeft <= 0)
		{
			return ActivityStatus.TimeUp;
		}
		return ActivityStatus.Started;
	}

	/// <summary>
	/// 关卡内活动状态，将刷新延迟到关卡出口再检测
	/// </summary>
	/// <returns></returns>
	public virtual ActivityStatus GetActivityStatusInLevel()
	{
		return GetActivityStatus();
	}
	
	/// <summary>
	/// 在胜利界面显示活动奖励
	/// </summary>
	/// <returns></returns>
	public virtual bool GetIsShowAwardsInLevel()
	{
		return false;
	}

	public virtual bool GetIsCanShowMapEntry()
	{
		return HasMapEntry;
	}
	
	public virtual bool GetIsCanShowLvBtnDeco()
	{
		return HasLvBtnDeco;
	}

	protected bool GetIsStartConditionPassed()
	{
		UserModel userModel = Singleton<GameManager>.Instance.User;
		// Reads GameManager.User without a null check, so the caller must already have a user
		// loaded.
		if (userModel.CurrMaxLevel < _config.Level)
		{
			return false;
		}

		// Every configured task must be Finish; an empty task list passes.
		foreach (string taskid in _config.Tasks)
		{
			if (Singleton<GameManager>.Instance.User.GetTaskInfo(taskid).Status != TaskStatus.Finish)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 进入关卡之后执行
	/// </summary>
	public virtual void OnLevelStart()
	{
	}

	/// <summary>
	/// 播放完胜利界面之后执行
	/// </summary>
	public virtual void OnLevelWin()
	{
	}

	/// <summary>
	/// 离开胜利界面之后执行，在获得奖励等其他流程之前
	/// </summary>
	public virtual void OnLevelComplete()
	{
	}

	/// <summary>
	/// 在关卡中点X返回大地图，并不会重新进入大地图
	/// </summary>
	public virtual void OnLevelLeaveWithoutMove()
	{
	}

	/// <summary>
	/// 退出关卡之后执行，在胜利界面/结束界面/等奖励领取的弹出框结果
	/// </summary>
	public virtual bool ShowLevelReward()
	{
		return false;
	}

	/// <summary>
	/// 切换场景之前执行（如果切换到LevelMap，也会执行）
	/// </summary>
	public virtual void OnReadyToEnterMapScene()
	{
	}

	/// <summary>
	/// 桌子远镜头之后执行
	/// </summary>
	public virtual void OnEnteredMapScene()
	{
		// 更新活动状态机内的UserModel（主要给更新Free Map活动状态用）
		// 放在大地图的入口执行
		if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.House || Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
		{
			// The status is refreshed only when entering the House or Island map.
			UpdateStatus();
		}
	}

	/// <summary>
	/// 进入关卡之前执行（如果切换到LevelMap，不会执行这个入口）
	/// </summary>
	public virtual void OnEnteredLevelScene()
	{
	}

	private void DownloadAB()
	{
		if (!IsResReady)
		{
			if (_isDownloadingRes == false)
			{
				// Each bundle is checked on its own, so the count matches the per-bundle
				// completion events that follow.
				_missingABCount = 0;
				foreach (string abName in _abNames)
				{
					if (Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, abName))
					{
						++_missingABCount;
					}
				}

				if (_missingABCount > 0)
				{
					// The listener is registered before the download is requested, and it is
					// removed once the count reaches zero.
					EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnABDownloadComplete);
					Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, _abNames);
					Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, _abNames);
					_isDownloadingRes = true;
				}
				else
				{
					// Nothing is missing: the activity is marked ready and the completion path
					// runs at once, which re-enters UpdateStatus.
					_isActivityABReady = true;
	                OnABDownloadComplete();
				}
			}
		}
	}

	/// <summary>
	/// A bundle name matches with either the current policy prefix or "d-". At zero the downloading
	/// flag clears, the activity is marked ready, the completion hook runs and the listener is
	/// removed.
	/// </summary>
	private void OnABDownloadComplete(AssetInfo assetInfo)
	{
		// 下载过程中
		if (GetUserModel().isClosed == false && GetIsStartConditionPassed())
		{			
			foreach (var abName in _abNames)
			{
				if (assetInfo.name == GameConfig.CurrABPolicy() + "-" + abName || assetInfo.name == "d-" + abName)
				{
					--_missingABCount;

					if (_missingABCount == 0)
					{
						_isDownloadingRes = false;
						_isActivityABReady = true;
						OnABDownloadComplete();
						EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnABDownloadComplete);
					}
				}
			}
		}
		else
		{
			// 下载过程中，切了存档，或者等级改变了
			_isDownloadingRes = false;
			// If the activity was closed or its condition failed mid-download, tracking stops.
			// _isActivityABReady is left as it was.
			EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnABDownloadComplete);
		}
	}

	// 初始话所有fb头像片図路径
	private void InitFBHeadPicPathes(string abFileName)
	{
		// If the bundle fails to load, the array stays null and the next UpdateStatus tries again.
		if (FB_HEAD_PIC_PATHES == null)
		{
			string path = Path.Combine(Path.Combine(Singleton<AssetBundleManager>.Instance.localAssetsPath, "Current"), abFileName);
			AssetBundle ab = AssetBundle.LoadFromFile(path);
			if (ab != null)
			{
				string[] pathesRaw = ab.GetAllAssetNames();  // [assets/art/abresources/activity/facebookheadportrait/k5_portrait.png, ...]
				int nPath = pathesRaw.Length;
				FB_HEAD_PIC_PATHES = new string[nPath];
				for (int i = 0; i < nPath; ++i)
				{
					string p = pathesRaw[i];
					int beginIdx = p.LastIndexOf('/') + 1;
					// Assumes each asset name ends in ".png" after its last slash. The stem keeps
					// the lowercase form the bundle returns.
					int endIdx = p.LastIndexOf(".png");
					p = p.Substring(beginIdx, endIdx - beginIdx);    // k5_portrait
					FB_HEAD_PIC_PATHES[i] = string.Format(FB_HEAD_PIC_PATH_TEMPLETE, p);  // Assets/Art/AbResources/Activity/FacebookHeadPortrait/k5_portrait.png
				}

				// Unloads the bundle and its assets; only the rebuilt path strings are kept.
				ab.Unload(true);
			}

		}

	}

	protected virtual void OnABDownloadComplete()
	{
		// Subclasses that override this must call base to keep both the broadcast and the status
		// refresh.
		EventManager.ExecuteEvent<ActivityType>(EVT_AB_DOWNLOAD_COMPLETE, GetActivityType());

		UpdateStatus();
	}

	/// <summary>
	/// 上次刷新活动时间模式，不受service和player时间影响，返回true表示需要更新Entry的UI
	/// </summary>
	/// <param name="delta"></param>
	public virtual bool Refresh(float delta)
	{
		// Returns true only when the entry UI should update: the activity is open, ready, started,
		// not paused, has time left and a map scene is active.
		if (GetUserModel().isClosed)
		{
			return false;
		}
		if (!IsResReady)
		{
			return false;
		}
		if (GetUserModel().startTime <= 0)
		{
			return false;
		}

		// 每次增加的时间小于1秒时，Buff起来，直到大于等于1秒时一次性计算
		_deltaBuff += delta;
		if (_deltaBuff < 1.0f)
		{
			return false;
		}

		// Only whole seconds are consumed. Example: a buffer of 1.7 uses 1 and carries 0.3.
		int _delta = (int)_deltaBuff;
		_deltaBuff -= _delta;

		GetUserModel().lastRefreshTime += _delta;		// 比GetUserModel().lastRefreshTime += delta 更精准的刷新时间记录方式。
		
		long currTime = TimeUtil.GetUTCTimestamp(true);
		long timeDiff = currTime - GetUserModel().lastRefreshTime;
		// If the wall clock runs more than a second ahead of the accumulated time, e.g. after a
		// suspend, lastRefreshTime jumps to now. Example: 1000 against now 1010 gives timeDiff 10
		// and a new value of 1010.
		if (timeDiff > 1)
		{
			GetUserModel().lastRefreshTime = GetUserModel().lastRefreshTime + timeDiff;
		}
		
		// While paused lastRefreshTime still advances, so neither the paused seconds nor a skipped
		// gap are charged to timeLeft.
		if (_isPaused)
		{
			return false;
		}
		
		GetUserModel().timeLeft -= _delta;
		if (timeDiff > 1)
		{
			// The gap is charged as well. Continuing the example, timeLeft 500 becomes
			// 500-1-10=489.
			GetUserModel().timeLeft -= timeDiff;
		}
		if (GetUserModel().timeLeft < 0)
		{
			GetUserModel().timeLeft = 0;
		}
		if (GetUserModel().timeLeft == 0)
		{
			// Running out closes the activity as a client-side close, with byServer false.
			Close(false);
			return false;
		}

		// 关闭界面之后，不再显示活动入口，但状态在刷新，下次打开才会刷新出入口
		// 可能处于关卡中，也可能处于大地图中，需要在关卡中刷新活动状态
		if (!Singleton<GameManager>.Instance.IsActiveMapScene())
		{
			// Counting continues inside levels, but the entry is only flagged for update on a map
			// scene.
			return false;
		}

		return true;
	}

	public virtual bool CheckMapSceneAutoShow(MapType mapType)
	{
		return false;
	}

	public virtual void CheckNoBlockMapSceneAutoShow(MapType mapType)
	{
	}

    public virtual bool CheckFinalMapSceneAutoShow(MapType mapType)
    {
        return false;
    }

	public virtual void Start()
	{
		EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", GetActivityType());
	}

	public virtual void Close(bool byServer)
	{
		if (GetUserModel().isClosed == false)
		{
			GetUserModel().isClosed = true;
			GetUserModel().timeLeft = 0;
			// If the opening cutscene never ran, no closing cutscene is owed. The tracker gets "0"
			// here and "1" from Kill.
			if (GetUserModel().isOpenCutsceneTriggered == false)
			{
				GetUserModel().isCloseCutsceneFinished = true;
			}

			EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", GetActivityType());

			Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "0");
		}
	}

	// between open and start
	public virtual void Kill()
	{
		// Unlike Close, this always marks the close cutscene finished and stores hasSentMail in
		// the activity data under this config id.
		if (GetUserModel().isClosed == false)
		{
			GetUserModel().isClosed = true;
			GetUserModel().timeLeft = 0;
			GetUserModel().isCloseCutsceneFinished = true;
			Singleton<ActivityManager>.Instance.GetActivityUserModel().GetActivityData(GetConfig().Id.ToString()).Add("hasSentMail", true);

			EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", GetActivityType());

			Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "1");
		}
	}

	public virtual void OnArchivingChanged()
	{
		// Switching save data ends the activity through Kill.
		Kill();
	}

	public virtual void Pause()
	{
		// Pausing affects only Refresh's countdown, not UpdateStatus.
		_isPaused = true;
	}

	public virtual void Resume()
	{
		_isPaused = false;
	}

	public virtual bool IsPaused()
	{
		return _isPaused;
	}

	public virtual void CheckUnlockCharacters()
	{
		// Unlocks the characters and fun facts listed in the config, each only when its list is
		// non-empty.
		if (GetConfig().UnlockCharacters.Length > 0)
		{
			// 为了检查玩家已经进入活动了，取开场动画的条件，解锁人物，以便能正常显示开场动画
			Singleton<GameManager>.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockCharactors(GetConfig().UnlockCharacters);
		}
		if (GetConfig().UnlockFunFacts.Length > 0)
		{
			Singleton<GameManager>.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockFunFacts(GetConfig().UnlockFunFacts);
		}
	}
	
	public virtual bool IsEntryPlayingAnim()
	{
		return false;
	}

	/// <summary>
	/// 当活动是关卡出口时，返回出口所在的关卡ID
	/// </summary>
	/// <returns>关卡ID，-1 => 非关卡出口，其他 => 关卡出口所在关卡</returns>
	public virtual int GetLevelId()
	{
		return -1;
	}

	/// <summary>
	/// Called after user login sucessfully.
	/// </summary>
	public virtual void OnUserLogin()
	{
	}

	/// <summary>
	/// Called before user prepare to quit game.
	/// </summary>
	public virtual void OnPrepareQuitGame()
	{
	}
}
