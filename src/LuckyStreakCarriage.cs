/*
 * Drives the lucky-streak carriage Spine animation. It idles on a looping "still" clip, plays a
 * one-shot "enter" clip on request, calls back when that finishes, and then returns to idle. The
 * most recently awakened carriage is exposed through a static instance that is cleared on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MTUnity;
using Spine.Unity;

public class LuckyStreakCarriage : MonoBehaviour
{
    public SkeletonAnimation spine;
    public SkeletonAnimation spine1;

    public static LuckyStreakCarriage instance
    {
        get;
        private set;
    }

    public Action onClickAnimComplete;

    void Awake()
    {
        instance = this;
    }

	void Start()
    {
        PlayStillAnim();
    }

    void OnEnable()
    {
        PlayStillAnim();
    }

    public void PlayClickAnim(Action OnComplete)
    {
        onClickAnimComplete = OnComplete;
        // The Complete handler is added only for this clip and removes itself when it fires, so
        // the callback runs once per click animation.
        spine.AnimationState.Complete += OnClickAnimComplete;
        spine.AnimationState.SetAnimation(0, "enter", false);
    }

    private void OnClickAnimComplete(Spine.TrackEntry trackEntry)
    {
        spine.AnimationState.Complete -= OnClickAnimComplete;
        if (onClickAnimComplete != null)
        {
            onClickAnimComplete();
            // The callback is cleared after use so that a later completion can't run it again.
            onClickAnimComplete = null;
        }
        PlayStillAnim();
    }

    public void PlayStillAnim()
    {
        // The null checks allow this to run from Start or OnEnable before the skeleton's animation
        // state exists.
        if (spine != null && spine.AnimationState != null)
        {
            spine.AnimationState.SetAnimation(0, "still", true);
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
