using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the UI layers: one holder object per UIHolderType under the current canvas (HUD, Box,
/// Info, Effect from back to front), made on first ask and moved along when the canvas changes.
/// Also caches UI objects that are shared by every screen, one per type.
/// </summary>
public class UIManager : MTUnity.Singleton<UIManager>
{
    private Canvas _canvas;
    private readonly Dictionary<UIHolderType, Transform> _holders = new Dictionary<UIHolderType, Transform>();
    private readonly Dictionary<Type, Component> _cache = new Dictionary<Type, Component>();

    public void SetCanvas(Canvas canvas)
    {
        _canvas = canvas;
        Transform root = GetRoot();
        foreach (UIHolderType type in Enum.GetValues(typeof(UIHolderType)))
        {
            Transform holder;
            if (_holders.TryGetValue(type, out holder) && holder != null)
            {
                holder.SetParent(root, false);
            }
        }
        SortHolders();
    }

    public Transform GetHolderByType(UIHolderType type)
    {
        Transform holder;
        if (_holders.TryGetValue(type, out holder) && holder != null)
        {
            return holder;
        }
        GameObject go = new GameObject(type + "Holder");
        holder = go.transform;
        holder.SetParent(GetRoot(), false);
        _holders[type] = holder;
        SortHolders();
        return holder;
    }

    public void AddToHolder(UIHolderType type, Transform target, bool worldPositionStays)
    {
        target.SetParent(GetHolderByType(type), worldPositionStays);
    }

    /// <summary>
    /// Caches obj as the shared instance of T and moves it to its holder. Returns false when
    /// another live instance is cached already.
    /// </summary>
    public bool AddCacheGameObject<T>(T obj) where T : Component
    {
        Component cached;
        if (_cache.TryGetValue(typeof(T), out cached) && cached != null && cached != obj)
        {
            return false;
        }
        _cache[typeof(T)] = obj;
        UICacheInfo cacheInfo = obj as UICacheInfo;
        if (cacheInfo != null)
        {
            AddToHolder(cacheInfo.HolderType(), cacheInfo.CacheGameObject().transform, false);
        }
        return true;
    }

    /// <summary>
    /// The cached instance of T, or null when none is cached or it was destroyed.
    /// </summary>
    public T GetCacheGameObject<T>() where T : Component
    {
        Component cached;
        if (_cache.TryGetValue(typeof(T), out cached) && cached != null)
        {
            return (T)cached;
        }
        return null;
    }

    private Transform GetRoot()
    {
        if (_canvas != null)
        {
            return _canvas.transform;
        }
        return transform;
    }

    private void SortHolders()
    {
        foreach (UIHolderType type in Enum.GetValues(typeof(UIHolderType)))
        {
            Transform holder;
            if (_holders.TryGetValue(type, out holder) && holder != null && holder.parent == GetRoot())
            {
                holder.SetAsLastSibling();
            }
        }
    }
}
