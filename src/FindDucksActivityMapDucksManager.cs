using MTUnity;
using UnityEngine;

/// <summary>
/// The ducks hidden on the map for the find-ducks activity. Tapping a shown duck fires
/// FoundADuckInMapEvent with where it was found.
/// </summary>
public class FindDucksActivityMapDucksManager : MonoBehaviour
{
    public const string FoundADuckInMapEvent = "FindDucksActivityMapDucksManager.FoundADuckInMapEvent";

    private static FindDucksActivityMapDucksManager _instance;
    public static FindDucksActivityMapDucksManager instance
    {
        get { return _instance; }
    }

    private bool _isShowing = false;
    // Counts the times the ducks were placed anew.
    private int _placeCount = 0;

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void ShowDucks()
    {
        _isShowing = true;
    }

    /// <summary>
    /// immediately hides the ducks at once instead of letting them fly away.
    /// </summary>
    public void HideDucks(bool immediately)
    {
        _isShowing = false;
    }

    /// <summary>
    /// Places a new set of ducks for a new day.
    /// </summary>
    public void Refresh()
    {
        _placeCount++;
    }

    public void Reset()
    {
        _isShowing = false;
        _placeCount = 0;
    }

    /// <summary>
    /// A tap on a shown duck.
    /// </summary>
    public void OnDuckClicked()
    {
        if (_isShowing)
        {
            EventManager.ExecuteEvent<Vector3>(FoundADuckInMapEvent, transform.position);
        }
    }
}
