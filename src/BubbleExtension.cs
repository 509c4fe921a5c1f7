using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Speech bubbles of map objects. A bubble lives under the bubble parent (the HUD layer once the
/// map has set it), placed where its object is.
/// </summary>
public static class BubbleExtension
{
    private static Transform _bubbleParent;
    private static readonly Dictionary<GameObject, Component> _bubbles = new Dictionary<GameObject, Component>();

    /// <summary>
    /// New bubbles go under parent, a layer of canvas.
    /// </summary>
    public static void SetBubbleParent(Transform parent, Canvas canvas)
    {
        _bubbleParent = parent;
    }

    /// <summary>
    /// The bubble of type T for speaker, made (hidden, at the speaker's position) on first ask.
    /// </summary>
    public static T Bubble<T>(this GameObject speaker) where T : Component
    {
        Component bubble;
        if (_bubbles.TryGetValue(speaker, out bubble) && bubble != null && bubble is T)
        {
            return (T)bubble;
        }
        RemoveGone();
        GameObject go = new GameObject(speaker.name + "Bubble");
        Transform parent = _bubbleParent != null ? _bubbleParent : speaker.transform;
        go.transform.SetParent(parent, false);
        go.transform.position = speaker.transform.position;
        T created = go.AddComponent<T>();
        go.SetActive(false);
        _bubbles[speaker] = created;
        return created;
    }

    private static void RemoveGone()
    {
        List<GameObject> gone = new List<GameObject>();
        foreach (KeyValuePair<GameObject, Component> pair in _bubbles)
        {
            if (pair.Key == null || pair.Value == null)
            {
                gone.Add(pair.Key);
            }
        }
        foreach (GameObject key in gone)
        {
            _bubbles.Remove(key);
        }
    }
}
