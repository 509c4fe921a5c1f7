using System;
using MTUnity.UI;
using UnityEngine;

/// <summary>
/// A button on the map, a child of a MapButtonEntryGroup. Its icon goes under its content
/// (GetContent). Show and Hide put it on or take it off the map; OnContentStateChanged hears
/// its group fold out and in. Entries sort by CompareTo.
/// </summary>
public abstract class MapButtonEntry : MonoBehaviour, IComparable<MapButtonEntry>
{
    private MapButtonEntryGroup _entryGroup;
    private Transform _content;

    /// <summary>
    /// The group the entry sits in, or null while it sits in none.
    /// </summary>
    public MapButtonEntryGroup entryGroup
    {
        get
        {
            FindGroup();
            return _entryGroup;
        }
    }

    protected virtual void Awake()
    {
        FindGroup();
    }

    protected virtual void Update()
    {
        FindGroup();
    }

    /// <summary>
    /// The object the entry's icon goes under: the child named Content, else the entry itself.
    /// </summary>
    public Transform GetContent()
    {
        if (_content == null)
        {
            _content = transform.Find("Content");
            if (_content == null)
            {
                _content = transform;
            }
        }
        return _content;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Takes the entry off the map; withAnim only matters where entries animate out.
    /// </summary>
    public void Hide(bool withAnim = true)
    {
        gameObject.SetActive(false);
    }

    public virtual void OnClick()
    {
    }

    public virtual void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
    {
    }

    /// <summary>
    /// The base order ranks all entries alike; subclasses break the tie.
    /// </summary>
    public virtual int CompareTo(MapButtonEntry comparePart)
    {
        return 0;
    }

    private void FindGroup()
    {
        if (_entryGroup != null)
        {
            return;
        }
        _entryGroup = GetComponentInParent<MapButtonEntryGroup>();
        if (_entryGroup != null)
        {
            _entryGroup.contentStateChanged += OnGroupContentStateChanged;
        }
    }

    private void OnGroupContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
    {
        if (this == null)
        {
            // The entry is gone; it stops listening to its old group.
            if (!ReferenceEquals(_entryGroup, null))
            {
                _entryGroup.contentStateChanged -= OnGroupContentStateChanged;
            }
            return;
        }
        OnContentStateChanged(fromState, toState);
    }
}
