/*
 * Drives one world map point: it wires a portal for clicks, shows a floating lock tip for locked
 * areas and plays Spine intro animations on request. Awake makes sure the portal, raycast and
 * effect components exist on animParent, reusing any that are already there. ShowAnim queues an
 * intro followed by a looping still pose, freezes it on its first frame until the given delay
 * passes, and returns the intro length. The caller uses that length to time re-enabling clicks.
 * The completion handler fires the callback when the named intro finishes.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using UnityEngine.UI;
using MTUnity.Actions;

public class WorldMapPointIcon : MonoBehaviour
{
    public enum AnimType
    {
        Active,
        Disable,
        Activing,
    }

    private UIRaycast _uIRaycast;

    private MapPortal _portal;

    public SkeletonGraphic _anim;
    public UIElementEffect _effect;

    public Text lockTips;
    public GameObject animParent;
    private bool _isShowTip;

    private string animName;
    private System.Action animOnComplete;

    private void Awake()
    {
        _portal = animParent.GetComponent<MapPortal>();
        if (_portal == null)
        {
            _portal = animParent.AddComponent<MapPortal>();
        }
        // The portal targets the map whose name matches this GameObject's name.
        _portal.targetMapName = gameObject.name;


        _uIRaycast = animParent.GetComponent<UIRaycast>();
        if (_uIRaycast == null)
        {
            _uIRaycast = animParent.AddComponent<UIRaycast>();
        }
        _uIRaycast.raycastTarget = true;

        if (lockTips != null)
        {
            lockTips.gameObject.SetActive(false);
        }
        // A tap on a locked area is routed here to show the fading tip.
        _portal.OnClickLockAreaTip = ClickLockAreaTip;


        if (_effect == null)
        {
            _effect = animParent.AddComponent<UIElementEffect>();
        }
        _effect.activeChange = true;
        _effect.TryDefaultSelectedAction();
    }

    private void OnDestroy()
    {
        if (lockTips != null)
        {
            lockTips.gameObject.StopAllActions();
        }
    }

    public void SetClickEnable(bool enable)
    {
        if (_portal != null)
        {
            _portal.SetEnable(enable);
        }
        if (_effect != null)
        {
            _effect.SetSelectable(enable);
        }
    }

    public void SetClickCurrentCB(System.Action callBack)
    {
        _portal.OnClickCurrentMapCB = callBack;
    }

    /// <summary>
    /// Ignored while a tip is already playing. Clicks stay disabled for the 1 s the tip fades out
    /// and rises 80 units, and OnPlayTipsEnd restores them.
    /// </summary>
    private void ClickLockAreaTip()
    {
        if (_isShowTip || lockTips == null)
        {
            return;
        }
        SetClickEnable(false);
        _isShowTip = true;
        lockTips.gameObject.SetActive(true);
        lockTips.transform.localPosition = Vector3.zero;
        lockTips.color = new Color(1, 1, 1, 1);
        lockTips.gameObject.RunAction(new MTFontFadeTo(1f, 0f));
        lockTips.gameObject.RunActions(new MTMoveTo(1f, new Vector3(0, 80, 0), false),
                                        new MTCallFunc(OnPlayTipsEnd));
    }

    private void OnPlayTipsEnd()
    {
        lockTips.gameObject.SetActive(false);
        _isShowTip = false;
        SetClickEnable(true);
    }

    /// <summary>
    /// The Activing case plays in_0, then strike, then loops still_1_A. Its returned time is the
    /// sum of the in_0 and strike durations. The other cases return only the length of their single
    /// intro.
    /// </summary>
    public float ShowAnim(AnimType animType, System.Action callBack, float delayTime = 0)
    {
        float animTime = 0;
        animName = string.Empty;
        string stillName = string.Empty;
        animOnComplete = null;
        animOnComplete = callBack;
        switch (animType)
        {
            case AnimType.Active:
                animName = "in_1";
                stillName = "still_1";
                _anim.AnimationState.SetAnimation(0, animName, false);
                _anim.AnimationState.AddAnimation(0, stillName, true, 0f);

                animTime = _anim.SkeletonData.FindAnimation(animName).duration;
                break;
            case AnimType.Disable:
                animName = "in_0";
                stillName = "still_0";
                _anim.AnimationState.SetAnimation(0, animName, false);
                _anim.AnimationState.AddAnimation(0, stillName, true, 0f);

                animTime = _anim.SkeletonData.FindAnimation(animName).duration;
                break;
            case AnimType.Activing:
                animName = "strike";
                stillName = "still_1_A";
                _anim.AnimationState.SetAnimation(0, "in_0", false);
                _anim.AnimationState.AddAnimation(0, animName, false, 0f);
                _anim.AnimationState.AddAnimation(0, stillName, true, 0f);

                animTime = _anim.SkeletonData.FindAnimation("in_0").duration;
                animTime += _anim.SkeletonData.FindAnimation(animName).duration;
                break;
        }
        // Applies the first frame and then disables the graphic, so the point stays posed but
        // frozen until delayTime elapses and the action re-enables it.
        _anim.Update(0f);
        _anim.enabled = false;
        _anim.AnimationState.Complete += OnInAnimComplete;

        gameObject.RunActions(new MTDelayTime(delayTime),
                                new MTCallFunc(() => { _anim.enabled = true; }));
        return animTime;
    }

    private void OnInAnimComplete(TrackEntry trackEntry)
    {
        // For Activing, only the strike completion matches animName, so the callback waits until
        // after in_0 and strike have both played.
        if (trackEntry.animation.name != animName)
        {
            return;
        }
        if (animOnComplete != null)
        {
            animOnComplete();
        }
        _anim.AnimationState.Complete -= OnInAnimComplete;
    }
}
