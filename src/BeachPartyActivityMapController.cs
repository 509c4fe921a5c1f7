using UnityEngine;

/// <summary>
/// The beach party map's own scenery: the barbecue and the cutscenes played at the level points
/// after a level. It lives on the current map.
/// </summary>
public class BeachPartyActivityMapController : MonoBehaviour
{
    private const string APPLAUSE_CUTSCENE = "E_Seasonal_Summer_Applause_{0}";
    private const int APPLAUSE_CUTSCENE_COUNT = 3;
    private const string BROKE_CUTSCENE = "E_Seasonal_Summer_Broke";
    private const string BARBECUE_ENTER_ANIM = "enter";
    private const string BARBECUE_STILL_ANIM = "still";

    private static BeachPartyActivityMapController _current;
    public static BeachPartyActivityMapController Current
    {
        get
        {
            if (_current == null)
            {
                GameObject owner = MapManager.Current != null ? MapManager.Current.gameObject : new GameObject("BeachPartyActivityMap");
                owner.AddComponent<BeachPartyActivityMapController>();
            }
            return _current;
        }
    }

    private string _barbecueAnim = string.Empty;
    private bool _barbecueAnimLoop = false;
    private int _lastCutscenePoint = -1;

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void PlayBarbecueEnterAnim(bool loop)
    {
        _barbecueAnim = BARBECUE_ENTER_ANIM;
        _barbecueAnimLoop = loop;
    }

    public void PlayBarbecueStillAnim(bool loop)
    {
        _barbecueAnim = BARBECUE_STILL_ANIM;
        _barbecueAnimLoop = loop;
    }

    /// <summary>
    /// Plays an applause cutscene at the level point winIndex. The applause cutscenes take turns,
    /// so the one after lastIndex plays; its index is returned for the next time.
    /// </summary>
    public int PLayApplauseCutScene(int winIndex, int lastIndex)
    {
        int index = (lastIndex + 1) % APPLAUSE_CUTSCENE_COUNT;
        if (index < 0)
        {
            index = 0;
        }
        _lastCutscenePoint = winIndex;
        PlayCutscene(string.Format(APPLAUSE_CUTSCENE, index));
        return index;
    }

    /// <summary>
    /// Plays the cutscene of the broken shovel at the level point winIndex.
    /// </summary>
    public void PlayBrokeCutScene(int winIndex)
    {
        _lastCutscenePoint = winIndex;
        PlayCutscene(BROKE_CUTSCENE);
    }

    private void PlayCutscene(string name)
    {
        CutsceneManager.Current.Play(string.Format(BeachActivityController.CUTSCENE_FULL_PATH, name), CutsceneStartType.Event);
    }
}
