/*
 * Keeps one static reference to the live map, set in Awake and cleared in OnDestroy only while it
 * still points at this instance, so destroying an older map cannot clear a newer one. Awake fills
 * every unassigned point with an empty child, so code reading foodTruckPos, foodTruckSpinPos or
 * visitMapCameraViewPoint never gets null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loaded map (the HopEnv prefab's root). Its art is not part of this project, so loading
/// has nothing to fetch and the map holds only the points other code reads.
/// </summary>
public class MapManager : MonoBehaviour
{
    private const string PLAYER_CHARACTOR = "C1";

    private static MapManager _current;
    public static MapManager Current
    {
        get { return _current; }
        set { _current = value; }
    }

    public MapCamera mapCamera;
    public Transform foodTruckPos;
    public Transform foodTruckSpinPos;
    public Transform visitMapCameraViewPoint;

    private UserModel _user;
    public UserModel User
    {
        get { return _user; }
        set { _user = value; }
    }

    private readonly Dictionary<string, GameObject> _charactors = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> Charactors
    {
        get { return _charactors; }
    }

    private readonly Dictionary<string, MapArea> _mapArea = new Dictionary<string, MapArea>();
    public Dictionary<string, MapArea> mapArea
    {
        get { return _mapArea; }
    }

    private bool _isPause = false;

    private void Awake()
    {
        _current = this;
        foodTruckPos = GetPoint(foodTruckPos, "FoodTruckPos");
        foodTruckSpinPos = GetPoint(foodTruckSpinPos, "FoodTruckSpinPos");
        visitMapCameraViewPoint = GetPoint(visitMapCameraViewPoint, "VisitMapCameraViewPoint");
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>
    /// A point set in the inspector is returned unchanged; otherwise an empty GameObject with the
    /// given name is parented with worldPositionStays false, so it sits at the map root's local
    /// origin.
    /// </summary>
    private Transform GetPoint(Transform point, string name)
    {
        if (point != null)
        {
            return point;
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        return go.transform;
    }

    /// <summary>
    /// Called whenever the map is (re)entered; the player's character is placed once.
    /// </summary>
    public void Init()
    {
        // The key check makes repeated Init calls add the "C1" object only the first time; without
        // it Dictionary.Add would throw on the second call.
        if (!_charactors.ContainsKey(PLAYER_CHARACTOR))
        {
            GameObject charactor = new GameObject(PLAYER_CHARACTOR);
            charactor.transform.SetParent(transform, false);
            _charactors.Add(PLAYER_CHARACTOR, charactor);
        }
    }

    /// <summary>
    /// Both callbacks run before the first yield, so a caller starting this coroutine gets progress
    /// 1 and the loaded call in that same frame; a null callback is skipped.
    /// </summary>
    public IEnumerator LoadResouce(Action<float> onProgress, Action onLoaded)
    {
        if (onProgress != null)
        {
            onProgress(1f);
        }
        if (onLoaded != null)
        {
            onLoaded();
        }
        yield break;
    }

    public void SetPause(bool pause)
    {
        // Only stored here; IsPause is the sole reader in this class.
        _isPause = pause;
    }

    public bool IsPause()
    {
        return _isPause;
    }
}
