/*
 * Drives the ice cream car and its queue of customers on the map. A fixed pool of customer objects
 * under "CustomPool" is placed on WaitPoints, and WaitCustomers records which customer stands on
 * each point. WaitPoints[0] is the head of the queue: while someone waits there, CheckWaitCustom
 * plays the make animation, its "deliver" event serves that customer, and the animation's
 * completion clears the busy flag and checks again. Customers report their own moves through
 * ComeToWaitPoint and LeaveWaitPoint. Update pauses the car and every customer while a box
 * overlay, loading screen or non-map scene is active, and a repeating action shows a random speech
 * bubble while the car idles.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MTUnity;
using MTUnity.Actions;
using Spine;
using Spine.Unity;
using MTUnity.Utils;


public class IcecreamCar : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; customers reach the car only through this field.
    /// </summary>
    public static IcecreamCar instance;

    List<IcecreamCarCustomer> CustomerPool;

    [Space]
    public Transform[] WaitPoints;
    /// <summary>
    /// A key with a null value means the point was vacated, and a missing key means it was never
    /// occupied; lookups treat both cases as empty.
    /// </summary>
    public Dictionary<Transform, IcecreamCarCustomer> WaitCustomers;

    [HideInInspector]
    public Transform EndPoint1;
    [HideInInspector]
    public Transform EndPoint2;


    /// <summary>
    /// True from the moment the make animation starts until its Complete event, so CheckWaitCustom
    /// won't restart it mid-serve.
    /// </summary>
    bool IceCreamDoing;

    [Space]
    public string SpineName_MakeIceCream = "enter";
    public string SpineName_StillSpineName = "stillC";

    public SkeletonAnimation spine;

    private SpeechBubble _bubble;
    /// <summary>
    /// Created lazily from the "speakPoint" child. If that child is missing, it logs and returns
    /// null, and each later access tries again.
    /// </summary>
    SpeechBubble bubble
    {
        get
        {
            if (_bubble == null)
            {
                if (transform.Find("speakPoint") == null)
                {
                    Tracker.Instance.TrackTechLog("IceCreamCar : speakPoint cannot found!");
                    return null;
                }
                _bubble = transform.Find("speakPoint").gameObject.Bubble<SpeechBubble>();
            }

            return _bubble;
        }
    }

    public string[] sBubbleContex;


    void Awake()
    {
        instance = this;

        WaitCustomers = new Dictionary<Transform, IcecreamCarCustomer>();

        EndPoint1 = transform.Find("endPoint1");
        EndPoint2 = transform.Find("endPoint2");

        // The pool is every customer component under "CustomPool", all hidden at start; the Freeze
        // state marks which ones are free to reuse.
        IcecreamCarCustomer[] boys = transform.Find("CustomPool").GetComponentsInChildren<IcecreamCarCustomer>();
        CustomerPool = new List<IcecreamCarCustomer>();
        for (int i = 0; i < boys.Length; i++)
        {
            CustomerPool.Add(boys[i]);
        }

        foreach (var boy in CustomerPool)
        {
            boy.gameObject.SetActive(false);
        }

        spine.CheckEnable(false);
        // Runs OnEnterMap now as well as on each later map entry, so the current map's anchors
        // apply immediately.
        EventManager.RegisterEvent(HopEnvController.BeforeEnterMapAnimEvent, OnEnterMap);
        OnEnterMap();
    }

    /// <summary>
    /// Moves the car and its skeleton to the map's anchors when they exist, then clears every
    /// customer through RefreshCustomer(0).
    /// </summary>
    void OnEnterMap()
    {
        if (MapManager.Current != null)
        {
            if (MapManager.Current.foodTruckPos != null)
            {
                transform.position = MapManager.Current.foodTruckPos.position;
            }
            if (MapManager.Current.foodTruckSpinPos != null)
            {
                spine.transform.position = MapManager.Current.foodTruckSpinPos.position;
            }
        }

        RefreshCustomer(0);
    }

    void Start()
    {
        if (spine == null || spine.AnimationState == null)
        {
            if (spine == null)
            {
                Tracker.Instance.TrackTechLog("IceCreamCar : spine == null");
            }
            else
            {
                Tracker.Instance.TrackTechLog("IceCreamCar : spine.AnimationState == null");
            }
            return;
        }
        spine.AnimationState.Event += HandleEvent;
        // Completion of the make animation ends the serve and lets the next head customer be
        // served.
        spine.AnimationState.Complete += delegate (TrackEntry trackEntry)
        {
            if (trackEntry.Animation.Name == SpineName_MakeIceCream)
            {
                IceCreamDoing = false;
                CheckWaitCustom();
            }
        };


        CheckWaitCustom();

        if (gameObject == null)
        {
            Tracker.Instance.TrackTechLog("IceCreamCar : gameObject == null");
            return;
        }
        // The delay is drawn once when this action is built: with int arguments, Random.Range
        // gives 10 to 19 seconds, and that interval then repeats.
        gameObject.RepeatForever(
          new MTDelayTime(UnityEngine.Random.Range(10, 20)),
          new MTCallFunc(() =>
          {

              if(!GameManager.Instance.IsActiveMapScene())
              {
                  return;
              }

              if(!Playing)
              {
                  return;
              }

              if (gameObject == null)
              {
                  Tracker.Instance.TrackTechLog("IceCreamCar : gameObject == null when repeat ");
                  return;
              }
              if (!gameObject.activeSelf)
              {
                  return;
              }

              if (CutsceneManager.Current == null || CutsceneManager.Current.Has(CutsceneStartType.Block))
              {
                  return;
              }

              // Only speaks while the car shows its idle clip, not while it is making ice cream.
              if (spine == null || spine.AnimationName != SpineName_StillSpineName)
              {
                  return;
              }

              var bubbleKey = sBubbleContex[UnityEngine.Random.Range(0, sBubbleContex.Length)];
              if (bubble != null)
              {
                  bubble.Speak(0, LangConfig.Current.GetLangByKey(bubbleKey), true, false);
              }
              else
              {
                  Tracker.Instance.TrackTechLog("IceCreamCar : bubble == null");
              }

          })
        );
    }

    /// <summary>
    /// Last applied pause state, compared in Update so Pause or Resume runs only on a change.
    /// </summary>
    bool Playing;
    void Update()
    {
        // The car is active only on the map scene when no box overlay or loading screen is up.
        bool playing = true;
        if (UIBoxOverlay.HasBox())
        {
            playing = false;
        }
        else if (LoadingTips.Instance != null && LoadingTips.Instance.isLoading)
        {
            playing = false;
        }
        else if (GameManager.Instance.CurrSceneType != SceneType.MapScene)
        {
            playing = false;
        }

        if (playing != Playing)
        {
            Playing = playing;
            if (Playing)
            {
                this.Resume();
            }
            else
            {
                this.Pause();
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
        EventManager.UnregisterEvent(HopEnvController.BeforeEnterMapAnimEvent, OnEnterMap);
        gameObject.StopAllActions();
    }

    /// <summary>
    /// A count of 0 always clears the queue, while a positive count is honoured only on the House
    /// map. Every pool customer is frozen first, then random frozen customers fill WaitPoints from
    /// index 0. For example, a count of 2 fills WaitPoints[0] and WaitPoints[1], and any count
    /// above WaitPoints.Length is cut off.
    /// </summary>
    public void RefreshCustomer(int _count)
    {
        if (GameManager.Instance.User.CurrentMap != MapType.House && _count > 0)
        {
            return;
        }
        
        IceCreamDoing = false;
        spine.AnimationName = SpineName_StillSpineName;
        for (int i = CustomerPool.Count - 1; i >= 0; i--)
        {
            CustomerPool[i].Reset();
        }

        for (int i = 0; i < WaitPoints.Length; i++)
        {
            if (_count <= 0)
            {
                break;
            }

            var freezeC = GetFreezeCuststoms();
            int randomIndex = UnityEngine.Random.Range(0, freezeC.Count);
            var boy = freezeC[randomIndex];
            boy.gameObject.SetActive(true);
            boy.Init(WaitPoints[i]);
            _count--;
        }
    }

    /// <summary>
    /// Puts one random frozen customer on the first wait point without an occupant; if every point
    /// is occupied, nothing happens.
    /// </summary>
    public void ComeACustomer()
    {
        for (int i = 0; i < WaitPoints.Length; i++)
        {
            if (CheckWaitPointCustomer(WaitPoints[i]) != null)
            {
                continue;
            }
            var freezeC = GetFreezeCuststoms();
            int randomIndex = UnityEngine.Random.Range(0, freezeC.Count);
            var boy = freezeC[randomIndex];
            boy.gameObject.SetActive(true);
            boy.Init(WaitPoints[i]);
            break;
        }
    }

    /// <summary>
    /// Returns the point one index lower, which is the next step toward the head. WaitPoints[2]
    /// gives WaitPoints[1], while WaitPoints[0] or an unknown transform gives null.
    /// </summary>
    public Transform GetNextWaitPoint(Transform _waitP)
    {
        int nextindex = -1;
        for (int i = WaitPoints.Length - 1; i >= 0; i--)
        {
            if (_waitP == WaitPoints[i])
            {
                nextindex = i - 1;
            }
        }
        if (nextindex >= 0 && nextindex < WaitPoints.Length)
        {
            return WaitPoints[nextindex];
        }

        return null;
    }

    /// <summary>
    /// Keeps the key and sets its value to null, so CheckWaitPointCustomer then reports the point
    /// as empty.
    /// </summary>
    public void LeaveWaitPoint(Transform waitPoint)
    {
        if (waitPoint != null)
        {
            if (WaitCustomers.ContainsKey(waitPoint) && WaitCustomers[waitPoint] != null)
            {
                WaitCustomers[waitPoint] = null;
            }
        }
    }
    /// <summary>
    /// Records the occupant, then rechecks the head so a customer arriving at WaitPoints[0] starts
    /// a serve when the car is idle.
    /// </summary>
    public void ComeToWaitPoint(IcecreamCarCustomer customer, Transform waitPoint)
    {
        if (waitPoint != null)
        {
            if (WaitCustomers.ContainsKey(waitPoint))
            {
                WaitCustomers[waitPoint] = customer;
            }
            else
            {
                WaitCustomers.Add(waitPoint, customer);
            }

            CheckWaitCustom();
        }
    }

    public void CheckWaitCustom()
    {
        if (!IceCreamDoing)
        {
            IcecreamCarCustomer custom = GetWaitCuststom();
            if (custom != null)
            {
                // Clearing the name first makes the clip restart even when the same name is
                // assigned again.
                spine.loop = false;
                spine.AnimationName = null;
                spine.AnimationName = SpineName_MakeIceCream;
                IceCreamDoing = true;
            }
            else
            {
                spine.loop = true;
                spine.AnimationName = null;
                spine.AnimationName = SpineName_StillSpineName;
            }
        }
    }

    /// <summary>
    /// The customer stays in CustomerPool. Its Freeze state, already set by the caller, is what
    /// makes GetFreezeCuststoms offer it again.
    /// </summary>
    public void AddFreezeCustomer(IcecreamCarCustomer customer)
    {
        customer.gameObject.StopAllActions();
        customer.gameObject.SetActive(false);
    }

    public IcecreamCarCustomer CheckWaitPointCustomer(Transform waitPoint)
    {
        IcecreamCarCustomer custom = null;
        WaitCustomers.TryGetValue(waitPoint, out custom);
        return custom;
    }

    /// <summary>
    /// Customers may be clicked only while the map is not paused.
    /// </summary>
    public bool IsCanClick()
    {
        return !MapManager.Current.IsPause();
    }

    /// <summary>
    /// The customer at the head of the queue, or null when WaitPoints[0] is empty or there are no
    /// wait points.
    /// </summary>
    IcecreamCarCustomer GetWaitCuststom()
    {
        if (WaitPoints.Length == 0)
        {
            return null;
        }
        return CheckWaitPointCustomer(WaitPoints[0]);
    }

    /// <summary>
    /// Builds a new list on each call from the current states.
    /// </summary>
    List<IcecreamCarCustomer> GetFreezeCuststoms()
    {
        List<IcecreamCarCustomer> freezc = new List<IcecreamCarCustomer>();
        foreach (var cus in CustomerPool)
        {
            if (cus.GetState() == IcecreamCarCustomer.ECustomerState.Freeze)
            {
                freezc.Add(cus);
            }
        }

        return freezc;
    }

    // 暂停
    void Pause()
    {
        // Also sets Playing, which the repeating bubble action checks, so bubbles stop while
        // paused.
        Playing = false;
        // Disabling the skeleton component freezes its animation in place.
        spine.enabled = false;
        for (int i = 0; i < CustomerPool.Count; i++)
        {
            CustomerPool[i].Pause();
        }
    }

    // 恢复
    void Resume()
    {
        Playing = true;
        spine.enabled = true;
        for (int i = 0; i < CustomerPool.Count; i++)
        {
            CustomerPool[i].Resume();
        }
    }

    void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // The make animation's "deliver" event hands the ice cream to whoever is at WaitPoints[0]
        // at that moment.
        if (e.Data.Name == "deliver")
        {
            var custom = GetWaitCuststom();
            if (custom)
            {
                custom.DeliverIceCream();
            }
        }
    }
}
