/*
 * Plays the in, still and out animations of a Spine level-reward banner as a state machine. Init
 * resets the transform, stretches the RectTransform to its parent and enters Waiting; the caller
 * then sets In. When In completes, the state becomes Still, which calls inOver and loops. A later
 * Out call leads on completion to Over, which calls outOver and hides the animation.
 */
using UnityEngine;
using Spine.Unity;
using Spine;


public class FindDucksActivityLvRewardUI : MonoBehaviour
{
    public enum State
    {
        None,
        Waiting,
        In,
        Still,
        Out,
        Over,
    }

    [SerializeField]
    private SkeletonGraphic _anim;

    private State _state = State.None;
    private System.Action _inOver;
    private System.Action _outOver;

    void Start()
    {
        _anim.AnimationState.Complete += OnAnimCompelete;
        _state = State.None;
    }

    void OnDestroy()
    {
        _anim.AnimationState.Complete -= OnAnimCompelete;
    }

    public void Init(System.Action inOver, System.Action outOver)
    {
        _inOver = inOver;
        _outOver = outOver;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        SetState(State.Waiting);
    }

    public void SetState(State s)
    {
        // Setting the current state again does nothing, so callbacks are not repeated.
        if (_state == s) return;

        _state = s;
        switch (_state)
        {
            case State.Waiting:
                _anim.gameObject.SetActive(false);
                break;
            case State.In:
                _anim.gameObject.SetActive(true);
                _anim.AnimationState.SetAnimation(0, "in", false);
                break;
            case State.Still:
                // inOver must have been provided through Init before this state is reached.
                _inOver();
                _anim.AnimationState.SetAnimation(0, "still", true);
                break;
            case State.Out:
                _anim.AnimationState.SetAnimation(0, "out", false);
                break;
            case State.Over:
                _outOver();
                _anim.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Completion events only move the state on from In and Out; the looping still animation's
    /// completions are ignored.
    /// </summary>
    private void OnAnimCompelete(TrackEntry trackEntry)
    {
        switch (_state)
        {
            case State.None:
                break;
            case State.Waiting:
                break;
            case State.In:
                SetState(State.Still);
                break;
            case State.Still:
                break;
            case State.Out:
                SetState(State.Over);
                break;
            case State.Over:
                break;
        }
    }
}
