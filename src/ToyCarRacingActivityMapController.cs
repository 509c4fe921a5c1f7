/*
 * Places the toy car scene object at a node named in MapConfig for the current map, hides a
 * configured map object while placed, and forwards clicks to the event entry. Car Spines loop with
 * staggered start times. They switch to a hide animation when a map change starts and restart when
 * it finishes or when the environment leaves Visit. Each time the fly car's loop completes under
 * normal house conditions, there is a 20% chance of playing one of two car cutscenes. OnDestroy
 * removes the event registrations and shows the hidden map object again.
 */
using UnityEngine;
using MTUnity;
using System.Collections;
using MTUnity.UI;
using Spine.Unity;
using Spine;

public class ToyCarRacingActivityMapController : MonoBehaviour
{
    public static ToyCarRacingActivityMapController Instance
    {
        get 
        { 
            return _instance; 
        }
    }

    private static ToyCarRacingActivityMapController _instance = null;
    
    [SerializeField]
    private SkeletonAnimation _flyCarAnim;

    [SerializeField]
    private GameObject[] _carAnims;

    private string _carLoopAnimName = "2_xunhuan";
    private string _carHideAnimName = "0_kongzhen";

    private string[] _carFlyCutscene = { "E_DailyEvent_RaceTrack_CarBoom", "E_DailyEvent_RaceTrack_CarBoom2" };
    /// <summary>
    /// Chance per completed loop that a cutscene plays; 0.2 means about one loop in five.
    /// </summary>
    private float _carFlyRate = 0.2f;

    void Awake()
    {
        EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);
        EventManager.RegisterEvent(HopEnvController.MapChangeStartEvent, BeforeChangeMap);
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, this.OnHopEnvStatusChanged);

        UpdatePos();

        ToyCarRacingActivityMapController._instance = this;

        this.name = "MapToyCar";
        // Clicking the map object acts like clicking the entry, when an entry exists.
        EventTriggerListener.Get(gameObject).onClick += OnClicked;
    }

    void OnClicked(GameObject obj)
    {
        if (ToyCarRacingActivityEntry.Instance != null)
        {
            ToyCarRacingActivityEntry.Instance.OnClicked();
        }
    }

    public void StartCarsAnim(bool isStartCutscene)
    {
        StartCoroutine(DelayShowCarAnim(isStartCutscene));
    }

    private IEnumerator DelayShowCarAnim(bool isStartCutscene)
    {
        // The Complete subscription happens one frame after the call. For a start cutscene only
        // the subscription is made, and the car loops are not started here.
        yield return null;

        if (null != _flyCarAnim && _flyCarAnim.AnimationState != null)
        {
            _flyCarAnim.AnimationState.Complete += OnCarAnimComplete;
        }
        else
        {
            MTDebug.LogError("_carAnim.AnimationState is null!!");
        }

        if (isStartCutscene)
        {
            yield break;
        }


        InitCarAnim();
    }

    private void InitCarAnim()
    {
        float delayTime = 0.5f;
        for (int i = 0; i < _carAnims.Length; i++)
        {
            var carSpines = _carAnims[i].GetComponentsInChildren<SkeletonAnimation>();
            for (int j = 0; j < carSpines.Length; j++)
            {
                carSpines[j].loop = true;
                carSpines[j].Skeleton.SetToSetupPose();
                carSpines[j].AnimationName = _carLoopAnimName;
                // Each group is advanced by 0.5 s times its index, so the groups play out of
                // phase: group 0 starts at 0 s and group 2 at 1.0 s.
                carSpines[j].Update(delayTime * i);
            }
        }
    }

    private void OnCarAnimComplete(TrackEntry trackEntry)
    {
        // A cutscene can start only after a loop completes, with the environment Normal, no
        // overlay box open and the player on the House map.
        if(trackEntry.animation.name == _carLoopAnimName 
            && HopEnvController.Current.Status == HopEnvStatus.Normal
            && !UIBoxOverlay.HasBox()
            && GameManager.Instance.User.CurrentMap == MapType.House)
        {
            var randomValue = MTUnity.Actions.MTRandom.GetRandomFloat(0, 1);

            if(randomValue < _carFlyRate)
            {
                var randomIndex = MTUnity.Actions.MTRandom.GetRandomInt(0, _carFlyCutscene.Length - 1);
                // The chosen name fills the cutscene path, and the cutscene plays without
                // blocking.
                CutsceneManager.Current.Play(string.Format("Assets/Art/AbResources/Activity/DailyEventToyCar/Cutscenes/{0}.prefab", _carFlyCutscene[randomIndex]), CutsceneStartType.OtherNoBlock, false);
            }
        }
    }

    void OnDestroy()
    {
        ToyCarRacingActivityMapController._instance = null;

        EventManager.UnregisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);
        EventManager.UnregisterEvent(HopEnvController.MapChangeStartEvent, BeforeChangeMap);
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);

        // Makes the map object that UpdatePos hid visible again.
        this.SetMapGOVisable(true);

        if(null != _flyCarAnim && _flyCarAnim.AnimationState != null)
        {
            _flyCarAnim.AnimationState.Complete -= OnCarAnimComplete;
        }
    }

    void BeforeChangeMap()
    {
        for (int i = 0; i < _carAnims.Length; i++)
        {
            var carSpines = _carAnims[i].GetComponentsInChildren<SkeletonAnimation>();
            for (int j = 0; j < carSpines.Length; j++)
            {
                carSpines[j].AnimationName = _carHideAnimName;
            }
        }
    }

    void OnMapChange()
    {
        UpdatePos();
        InitCarAnim();
    }

    private void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        if (HopEnvController.Current == null)
        {
            return;
        }

        // The loops restart only when the status just left was Visit.
        if (HopEnvController.Current.LastStatus == HopEnvStatus.Visit)
        {
            InitCarAnim();
        }
    }

    void UpdatePos()
    {
        string currentMapType = GameManager.Instance.User.CurrentMap.ToString();
        // A map type missing from CarRacingMapPos is logged, while an empty entry means no
        // placement and returns silently. In both cases the position and the map object stay as
        // they are.
        if (!MapConfig.Current.CarRacingMapPos.ContainsKey(currentMapType))
        {
            MTDebug.LogError(string.Format("玩家当前所在地图{0}对应的CarRacingMapPos的配置不存在", currentMapType));
            return;
        }

        if(string.IsNullOrEmpty(MapConfig.Current.CarRacingMapPos[currentMapType]))
        {
            return;
        }

        if(MapManager.Current == null)
        {
            MTDebug.LogError("MapManager.Current为空！");
            return;
        }

        GameObject posNodeGo = GameObject.Find(MapConfig.Current.CarRacingMapPos[currentMapType]);
        if (posNodeGo == null)
        {
            MTDebug.LogError("赛车地图场景的位置点找不到 ： " + MapConfig.Current.CarRacingMapPos[currentMapType]);
            return;
        }

        transform.position = posNodeGo.transform.position;

        // The configured map object is hidden only after the object has been placed.
        this.SetMapGOVisable(false);
    }

    void SetMapGOVisable(bool visiable)
    {
        if(GameManager.Instance == null || MapManager.Current == null)
        {
            return;
        }

        string currentMapType = GameManager.Instance.User.CurrentMap.ToString();
        // A missing map key is logged; an empty name or an object not found leaves the map
        // unchanged without a log.
        if (!MapConfig.Current.CarRacingHideMapGO.ContainsKey(currentMapType))
        {
            MTDebug.LogError(string.Format("玩家当前所在地图{0}对应的CarRacingHideMapGO的配置不存在", currentMapType));
            return;
        }
        string mapGOName = MapConfig.Current.CarRacingHideMapGO[currentMapType];
        if (string.IsNullOrEmpty(mapGOName))
        {
            return;
        }
        GameObject hideGo = GameObject.Find(mapGOName);

        if (hideGo == null)
        {
            return;
        }

        hideGo.SetActive(visiable);
    }
}
