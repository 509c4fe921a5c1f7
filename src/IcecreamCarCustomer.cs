/*
 * Moves one customer through the car's queue as a state machine. Init places it on a free wait
 * point and sets it to Wait. From Wait it polls the next point toward the head and walks there
 * once that point is empty (ChangeWaitPoint), then waits again. At the head, the car calls
 * DeliverIceCream, and completion of that clip on backSpine starts Gohome, a two-leg walk to one
 * of the car's end points, after which the customer freezes and is hidden for reuse. Movement and
 * retry delays run as actions on the gameObject, which Pause, Resume and Reset stop or hold.
 */
using System;
using UnityEngine;
using MTUnity;
using MTUnity.Actions;
using Spine;
using Spine.Unity;


public class IcecreamCarCustomer : MonoBehaviour
{
    public enum ECustomerState
    {
        Freeze,
        Wait,
        ChangeWaitPoint,
        Gohome
    }
    /// <summary>
    /// Starts as Freeze in Awake; SetState ignores a request for the current state.
    /// </summary>
    ECustomerState state;
    Transform WaitPoint;
    Transform NextWaitPoint;


    public float speed = 26;

    SkeletonAnimation frontSpine;
    SkeletonAnimation backSpine;
    /// <summary>
    /// The skeleton PlayAnimation last chose. It is null until the first clip plays, so Pause and
    /// Resume check it.
    /// </summary>
    SkeletonAnimation spine;

    [Space]
    public string idleAnim = "dengdai";
    public string deliverAnim = "na";
    public string walkAnim = "zou_1";
    public string walkWithIceAnim = "zou_2";

    void Awake()
    {
        this.state = ECustomerState.Freeze;

        // Requires children named "SpineZheng" and "SpineBei" with skeleton components.
        this.frontSpine = transform.Find("SpineZheng").GetComponent<SkeletonAnimation>();
        this.backSpine = transform.Find("SpineBei").GetComponent<SkeletonAnimation>();

        this.frontSpine.CheckEnable(false);
        this.backSpine.CheckEnable(false);
    }

    void Start()
    {
        // DeliverIceCream plays on backSpine, so its completion there sends the customer home.
        this.backSpine.AnimationState.Complete += delegate (TrackEntry trackEntry)
        {
            if (trackEntry.Animation.Name == this.deliverAnim)
            {
                this.SetState(ECustomerState.Gohome);
            }
        };
    }

    void Update()
    {
    }

    public void Init(Transform _WaitPoint)
    {
        // When the point is already taken, the customer logs an error and keeps its previous
        // state.
        var custom = IcecreamCar.instance.CheckWaitPointCustomer(_WaitPoint);
        if (custom == null)
        {
            WaitPoint = _WaitPoint;
            transform.position = this.WaitPoint.position;
            NextWaitPoint = IcecreamCar.instance.GetNextWaitPoint(WaitPoint);
            // Occupancy is recorded before entering Wait, because Wait immediately looks at the
            // next point's occupant.
            IcecreamCar.instance.ComeToWaitPoint(this, WaitPoint);
            SetState(ECustomerState.Wait);

        }
        else
        {
            MTDebug.LogError("此处已有顾客在等候" + _WaitPoint.name);
        }

        this.gameObject.IsRunning();
    }

    /// <summary>
    /// Plays on backSpine without looping. The Complete handler set up in Start then switches to
    /// Gohome.
    /// </summary>
    public void DeliverIceCream()
    {
        PlayAnimation(deliverAnim, true, true);
    }

    public ECustomerState GetState()
    {
        return state;
    }

    public void SetState(ECustomerState newState)
    {
        if (state == newState)
        {
            return;
        }
        // Set first, so a Wait that moves on at once keeps the ChangeWaitPoint it sets.
        state = newState;

        switch (newState)
        {
            // Stops the current skeleton, frees any wait point, and has the car stop its actions
            // and hide it.
            case ECustomerState.Freeze:
                PlayAnimation(null, false, true);
                IcecreamCar.instance.LeaveWaitPoint(WaitPoint);
                IcecreamCar.instance.AddFreezeCustomer(this);
                break;

            case ECustomerState.Wait:
                // At the head, NextWaitPoint is null, so the customer idles on backSpine until
                // served; elsewhere it idles on frontSpine and starts polling the point ahead.
                NextWaitPoint = IcecreamCar.instance.GetNextWaitPoint(WaitPoint);
                if (NextWaitPoint == null)
                {
                    PlayAnimation(idleAnim, true, true);
                }
                else
                {
                    PlayAnimation(idleAnim, false, true);
                    CheckNextWaitPoint();
                }
                break;

            case ECustomerState.ChangeWaitPoint:
                // Claims the next point before walking, so no other customer can take it during
                // the move. On arrival, Wait repeats the step toward the head.
                IcecreamCar.instance.LeaveWaitPoint(WaitPoint);
                IcecreamCar.instance.ComeToWaitPoint(this, NextWaitPoint);
                WaitPoint = NextWaitPoint;

                float nextDist = Vector3.Distance(NextWaitPoint.position, transform.position);
                gameObject.RunActions(
                       new MTMoveTo(nextDist, NextWaitPoint.position, true),
                       new MTCallFunc(() =>
                       {
                           SetState(ECustomerState.Wait);
                       })
                    );
                PlayAnimation(walkAnim, false, true);
                break;


            case ECustomerState.Gohome:
                IcecreamCar.instance.LeaveWaitPoint(WaitPoint);

                // Random.Range(0, 100) gives 0 to 99, so this is a 50/50 choice between EndPoint2
                // with backSpine and EndPoint1 with frontSpine for the second leg.
                bool bei = (UnityEngine.Random.Range(0, 100) < 50);


                // The first leg steps 1 unit left of the wait point. The end point's x is then
                // replaced with that same x, so the second leg moves only along y and z; for a
                // wait point at x = 3, both p2 and p3 have x = 2.
                Vector3 p2 = WaitPoint.position + new Vector3(-1, 0, 0);
                Vector3 p3 = IcecreamCar.instance.EndPoint1.position;
                if (bei)
                {
                    p3 = IcecreamCar.instance.EndPoint2.position;
                }
                p3.x = p2.x;
                float dist = Vector3.Distance(p2, WaitPoint.position);
                float gohomeDist = Vector3.Distance(p3, p2);

                gameObject.RunActions(
                        new MTCallFunc(() =>
                        {
                            // The first leg always uses frontSpine with dir false, which plays the
                            // carry walk unmirrored.
                            PlayAnimation(walkWithIceAnim, false, false);
                        }),
                        new MTMoveTo(dist, p2, true),
                        new MTCallFunc(() =>
                        {
                            PlayAnimation(walkWithIceAnim, bei, true);
                        }),
                        new MTMoveTo(gohomeDist, p3, true),
                        new MTCallFunc(() =>
                        {
                            SetState(ECustomerState.Freeze);
                        })
                    );

                // The move targets were captured above, so this clear is safe. It makes the later
                // Freeze's LeaveWaitPoint receive null, which the car ignores.
                WaitPoint = null;
                break;
        }
    }

    void CheckNextWaitPoint()
    {
        if (state != ECustomerState.Wait && NextWaitPoint == null)
        {
            return;
        }

        // An empty next point (no entry or a null entry) triggers the move; otherwise the check
        // retries after a random 0.3 to 1.5 second delay.
        var custom = IcecreamCar.instance.CheckWaitPointCustomer(NextWaitPoint);
        if (custom == null)
        {
            SetState(ECustomerState.ChangeWaitPoint);
        }
        else
        {
            gameObject.RunActions(
                new MTDelayTime(UnityEngine.Random.Range(0.3f, 1.5f)),
                new MTCallFunc(() =>
                {
                    CheckNextWaitPoint();
                })
            );
        }
    }

    /// <summary>
    /// A null or empty clip stops the current skeleton. bei picks the skeleton, and an X scale of
    /// -1 mirrors it. dir only changes walkWithIceAnim on frontSpine.
    /// </summary>
    void PlayAnimation(string clipName, bool bei, bool dir)
    {
        if (string.IsNullOrEmpty(clipName))
        {
            if (spine != null)
            {
                spine.loop = false;
                spine.AnimationName = null;
            }
            return;
        }

        if (bei)
        {
            spine = this.backSpine;
            spine.gameObject.SetActive(true);
            this.frontSpine.gameObject.SetActive(false);
            // Deliver and idle are mirrored on both skeletons, and every other clip on backSpine
            // is reset to scale 1.
            if (clipName == deliverAnim || clipName == idleAnim)
            {
                spine.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                spine.transform.localScale = Vector3.one;
            }
        }
        else
        {
            spine = this.frontSpine;
            spine.gameObject.SetActive(true);
            this.backSpine.gameObject.SetActive(false);
            // On frontSpine, walkAnim matches none of these cases, so it keeps whatever scale the
            // skeleton already had.
            if (clipName == deliverAnim || clipName == idleAnim)
            {
                spine.transform.localScale = new Vector3(-1, 1, 1);
            }
            if (!dir)
            {
                if (clipName == walkWithIceAnim)
                {
                    spine.transform.localScale = Vector3.one;
                }
            }
            else
            {
                if (clipName == walkWithIceAnim)
                {
                    spine.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
        }

        // Only the deliver clip plays once, and its completion is what sends the customer home.
        spine.loop = (clipName != deliverAnim);
        // Clearing the name first makes a repeat of the same clip restart.
        spine.AnimationName = string.Empty;
        spine.AnimationName = clipName;
    }

    // 暂停
    public void Pause()
    {
        // Holds pending moves and retry delays along with the skeleton.
        MTActionManager.Instance.PauseTarget(this.gameObject);
        if (spine != null)
        {
            spine.enabled = false;
        }
    }

    // 恢复
    public void Resume()
    {
        MTActionManager.Instance.ResumeTarget(this.gameObject);
        if (spine != null)
        {
            spine.enabled = true;
        }
    }

    /// <summary>
    /// Stops actions first so a queued move or retry cannot change state after freezing. If the
    /// customer is already frozen, SetState does nothing more.
    /// </summary>
    public void Reset()
    {
        this.gameObject.StopAllActions();
        SetState(ECustomerState.Freeze);
    }
}
