// Working replacement of the company framework's MapButtonEntryGroup, written from its callers.
using System;
using UnityEngine;

namespace MTUnity.UI
{
    /// <summary>
    /// A group of map buttons whose content folds out (UnFold) and in (Collapse). The entries
    /// are the group's child objects. contentStateChanged is raised with (from, to) on each
    /// change of contentState.
    /// </summary>
    public class MapButtonEntryGroup : MonoBehaviour
    {
        /// <summary>Position of the group on the map (0 to 4).</summary>
        public int index;

        private MapButtonEntryGroupContent.State _contentState = MapButtonEntryGroupContent.State.Collapsed;

        public event Action<MapButtonEntryGroupContent.State, MapButtonEntryGroupContent.State> contentStateChanged;

        public MapButtonEntryGroupContent.State contentState
        {
            get { return _contentState; }
        }

        public void UnFold()
        {
            SetContentState(MapButtonEntryGroupContent.State.Expanded);
        }

        public void Collapse()
        {
            SetContentState(MapButtonEntryGroupContent.State.Collapsed);
        }

        /// <summary>Number of active child objects (the entries shown in the group).</summary>
        public int GetActiveEntriesCount()
        {
            int count = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }

        private void SetContentState(MapButtonEntryGroupContent.State state)
        {
            if (_contentState == state)
            {
                return;
            }
            MapButtonEntryGroupContent.State from = _contentState;
            _contentState = state;
            Action<MapButtonEntryGroupContent.State, MapButtonEntryGroupContent.State> handler = contentStateChanged;
            if (handler != null)
            {
                handler(from, state);
            }
        }
    }
}
