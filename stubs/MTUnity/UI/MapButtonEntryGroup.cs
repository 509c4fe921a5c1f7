// Working replacement of the company framework's MapButtonEntryGroup, written from its callers.
using System;
using UnityEngine;

namespace MTUnity.UI
{
    /// <summary>
    /// A group of map buttons whose content folds out (UnFold) and in (Collapse). The entries
    /// are the group's child objects, kept in the order their own CompareTo gives (IComparable of
    /// the entry's kind, first comes first). contentStateChanged is raised with (from, to) on each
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

        private void LateUpdate()
        {
            // Insertion sort: stable, and no entry is compared with itself.
            for (int i = 1; i < transform.childCount; i++)
            {
                Transform entry = transform.GetChild(i);
                int j = i;
                while (j > 0 && Compare(entry, transform.GetChild(j - 1)) < 0)
                {
                    j--;
                }
                if (j < i)
                {
                    entry.SetSiblingIndex(j);
                }
            }
        }

        private static int Compare(Transform a, Transform b)
        {
            foreach (Component c in a.GetComponents<Component>())
            {
                Type comparable = c.GetType().GetInterface("IComparable`1");
                Component other = comparable == null ? null : b.gameObject.GetComponent(comparable.GetGenericArguments()[0]);
                if (other != null)
                {
                    return (int)comparable.GetMethod("CompareTo").Invoke(c, new object[] { other });
                }
            }
            return 0;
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
