using System;
using System.Collections;
using MTUnity;
using UnityEngine;

/// <summary>
/// A found duck flying from where it was found to the activity's map entry. instanceCount counts
/// the ducks still in flight.
/// </summary>
public class FindDucksActivityMapDuckFly : MonoBehaviour
{
    private const string PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuckFly.prefab";

    private static int _instanceCount = 0;
    public static int instanceCount
    {
        get { return _instanceCount; }
    }

    private bool _flying = false;

    public static FindDucksActivityMapDuckFly Create()
    {
        GameObject go = Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(PREFAB));
        go.name = "MapDuckFly";
        FindDucksActivityMapDuckFly duck = go.GetComponent<FindDucksActivityMapDuckFly>();
        if (duck == null)
        {
            duck = go.AddComponent<FindDucksActivityMapDuckFly>();
        }
        return duck;
    }

    private void Awake()
    {
        _flying = true;
        _instanceCount++;
    }

    private void OnDestroy()
    {
        Land();
    }

    /// <summary>
    /// Flies from position; onComplete runs when the duck has arrived, on a later frame.
    /// </summary>
    public void Play(Vector3 position, Action onComplete)
    {
        transform.position = position;
        StartCoroutine(Fly(onComplete));
    }

    private IEnumerator Fly(Action onComplete)
    {
        yield return null;
        Land();
        Destroy(gameObject);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void Land()
    {
        if (_flying)
        {
            _flying = false;
            _instanceCount--;
        }
    }
}
