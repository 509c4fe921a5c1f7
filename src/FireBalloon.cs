using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The balloon activity's hot-air balloon on the map. It cannot be tapped while its victory
/// animation plays.
/// </summary>
public class FireBalloon : MonoBehaviour
{
    private const string IDLE_ANIM = "idle";
    private const string VICTORY_ANIM = "victory";

    public SkeletonAnimation spine;

    private bool _isPlayingVictory = false;

    public bool IsCanClick()
    {
        return !_isPlayingVictory;
    }

    public void PlayVictoryAnim()
    {
        _isPlayingVictory = true;
        TrackEntry entry = spine.AnimationState.SetAnimation(0, VICTORY_ANIM, false);
        entry.Complete += OnVictoryComplete;
    }

    private void OnVictoryComplete(TrackEntry entry)
    {
        entry.Complete -= OnVictoryComplete;
        _isPlayingVictory = false;
        spine.AnimationState.SetAnimation(0, IDLE_ANIM, true);
    }

    public void SetSpineSkin(string skin)
    {
        spine.Skeleton.SetSkin(skin);
    }
}
