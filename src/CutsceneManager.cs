using System.Collections.Generic;
using System.IO;
using CinemaDirector;
using MTUnity;
using UnityEngine;

/// <summary>
/// Plays the map's cutscenes. A cutscene is loaded from its prefab path, named after the prefab's
/// bare name (the activities compare that name in their finish handlers) and, once it has played,
/// CutsceneFinishEvent fires with it and its start type.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
    public const string CutsceneFinishEvent = "CutsceneManager.CutsceneFinishEvent";
    /// <summary>
    /// Fired with an event cutscene's name when its trigger point is reached.
    /// </summary>
    public const string EventCutsceneTrigger = "CutsceneManager.EventCutsceneTrigger";

    private class PlayingCutscene
    {
        public Cutscene cutscene;
        public CutsceneStartType startType;
    }

    private static CutsceneManager _current;
    public static CutsceneManager Current
    {
        get
        {
            if (_current == null)
            {
                new GameObject("CutsceneManager").AddComponent<CutsceneManager>();
            }
            return _current;
        }
    }

    private readonly List<PlayingCutscene> _playing = new List<PlayingCutscene>();

    private void Awake()
    {
        _current = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>
    /// unloadAsset: the cutscene's bundle may be released after it finishes (nothing is held here).
    /// </summary>
    public void Play(string path, CutsceneStartType startType, bool unloadAsset = false)
    {
        GameObject prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogWarning("CutsceneManager: no cutscene at " + path);
            return;
        }
        GameObject go = Instantiate(prefab);
        go.name = Path.GetFileNameWithoutExtension(path);
        go.transform.SetParent(transform, false);
        Cutscene cutscene = go.GetComponent<Cutscene>();
        if (cutscene == null)
        {
            cutscene = go.AddComponent<Cutscene>();
        }
        PlayingCutscene playing = new PlayingCutscene();
        playing.cutscene = cutscene;
        playing.startType = startType;
        _playing.Add(playing);
        cutscene.Finished += () => OnCutsceneFinished(playing);
        cutscene.Play();
    }

    private void OnCutsceneFinished(PlayingCutscene playing)
    {
        // A stopped cutscene is no longer in the list and fires nothing.
        if (!_playing.Remove(playing))
        {
            return;
        }
        EventManager.ExecuteEvent<Cutscene, CutsceneStartType>(CutsceneFinishEvent, playing.cutscene, playing.startType);
        if (playing.cutscene != null)
        {
            Destroy(playing.cutscene.gameObject);
        }
    }

    public bool Has(CutsceneStartType startType)
    {
        for (int i = 0; i < _playing.Count; i++)
        {
            if (_playing[i].startType == startType)
            {
                return true;
            }
        }
        return false;
    }

    public void StopAllCutScene()
    {
        List<PlayingCutscene> playing = new List<PlayingCutscene>(_playing);
        _playing.Clear();
        foreach (PlayingCutscene item in playing)
        {
            if (item.cutscene != null)
            {
                item.cutscene.Stop();
                Destroy(item.cutscene.gameObject);
            }
        }
    }
}
