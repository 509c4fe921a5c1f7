// Working replacement of the company framework's MTActionManager, written from its callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>
    /// Runs the actions started with RunAction/RunActions/RepeatForever. Each frame's Update
    /// steps every running action by Time.deltaTime, starting with the frame after the one in
    /// which it was started. A target's actions run side by side. Actions of a destroyed target
    /// are dropped; a paused target's actions wait until it is resumed.
    /// </summary>
    public class MTActionManager : Singleton<MTActionManager>
    {
        private class Entry
        {
            public GameObject target;
            public MTAction action;
            public int startFrame;
            public bool removed;
        }

        private static MTActionManager _live;

        private readonly List<Entry> _entries = new List<Entry>();
        private readonly HashSet<GameObject> _paused = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

        /// <summary>The live manager, or null; unlike Instance it never creates one.</summary>
        internal static MTActionManager Live
        {
            get { return _live != null ? _live : null; }
        }

        private void Awake()
        {
            _live = this;
        }

        public void PauseTarget(GameObject target)
        {
            if (target is object)
            {
                _paused.Add(target);
            }
        }

        public void ResumeTarget(GameObject target)
        {
            if (target is object)
            {
                _paused.Remove(target);
            }
        }

        internal void AddAction(GameObject target, MTAction action)
        {
            action.Start(target);
            _entries.Add(new Entry { target = target, action = action, startFrame = Time.frameCount });
        }

        internal void RemoveAllActions(GameObject target)
        {
            for (int i = _entries.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(_entries[i].target, target))
                {
                    _entries[i].removed = true;
                    _entries.RemoveAt(i);
                }
            }
        }

        internal bool HasActions(GameObject target)
        {
            foreach (Entry entry in _entries)
            {
                if (ReferenceEquals(entry.target, target))
                {
                    return true;
                }
            }
            return false;
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            int frame = Time.frameCount;
            Entry[] snapshot = _entries.ToArray();
            foreach (Entry entry in snapshot)
            {
                if (entry.removed)
                {
                    continue;
                }
                if (entry.target == null)
                {
                    Remove(entry);
                    continue;
                }
                if (entry.startFrame == frame || _paused.Contains(entry.target))
                {
                    continue;
                }
                bool done;
                try
                {
                    done = entry.action.Step(dt);
                }
                catch (Exception e)
                {
                    Debug.LogError("MTActionManager: an action of " + entry.target.name + " failed: " + e);
                    done = true;
                }
                if (done)
                {
                    Remove(entry);
                }
            }
            _paused.RemoveWhere(go => go == null);
        }

        private void Remove(Entry entry)
        {
            if (!entry.removed)
            {
                entry.removed = true;
                _entries.Remove(entry);
            }
        }
    }
}
