/*
 * Declares what the activity manager and map entries need from one timed activity. This covers its
 * config and user data, loaded from JSON with the user data read alongside a server time, and
 * checks for whether and how it shows on the map and on level buttons. It also covers pause,
 * resume and close, and hooks called as levels start and end and as the map or level scene is
 * entered.
 */
using MTUnity.Utils;

/// <summary>
/// One timed activity as ActivityManager and the map entries see it. ActivityController implements
/// it.
/// </summary>
public interface IActivityController
{
    bool IsResReady { get; }

    bool HasLvBtnDeco { get; }

    void Init();

    ActivityConfig GetConfig();

    ActivityType GetActivityType();

    ActivityStatus GetActivityStatus();

    ActivityUserModel GetUserModel();

    T GetUserModel<T>() where T : ActivityUserModel;

    void SetConfigData(MTJSONObject data);

    void SetUserModelData(MTJSONObject data, long serverTime);

    bool GetIsShowAwardsInLevel();

    bool GetIsCanShowMapEntry();

    bool GetIsCanShowLvBtnDeco();

    void UpdateLvBtnDecoStatus();

    bool Refresh(float delta);

    bool CheckMapSceneAutoShow(MapType mapType);

    void CheckNoBlockMapSceneAutoShow(MapType mapType);

    bool CheckFinalMapSceneAutoShow(MapType mapType);

    void Close(bool byServer);

    void Pause();

    void Resume();

    bool IsPaused();

    void OnLevelStart();

    void OnLevelWin();

    void OnLevelComplete();

    void OnLevelLeaveWithoutMove();

    bool ShowLevelReward();

    void OnReadyToEnterMapScene();

    void OnEnteredMapScene();

    void OnEnteredLevelScene();

    void OnArchivingChanged();

    void OnUserLogin();

    void OnPrepareQuitGame();
}
