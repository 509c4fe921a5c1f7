// Working replacement of the company framework's ModelBinder, written from its callers.
using System;
using System.Collections.Generic;
using MTUnity.Actions;
using UnityEngine;

namespace MTUnity
{
    /// <summary>
    /// Property-change bus: views bind handlers to a property key, models report changes. A
    /// change with a delay reaches the handlers that many seconds later (by the frame clock).
    /// </summary>
    public static class ModelBinder
    {
        private static readonly Dictionary<string, List<Action<object>>> _bindings = new Dictionary<string, List<Action<object>>>();

        static ModelBinder()
        {
            EngineHost.Resetting += Clear;
        }

        private static void Clear()
        {
            _bindings.Clear();
        }

        public static void BindProp(string key, Action<object> handler)
        {
            if (key == null || handler == null)
            {
                return;
            }
            List<Action<object>> list;
            if (!_bindings.TryGetValue(key, out list))
            {
                list = new List<Action<object>>();
                _bindings.Add(key, list);
            }
            list.Add(handler);
        }

        public static void UnbindProp(string key, Action<object> handler)
        {
            List<Action<object>> list;
            if (key == null || handler == null || !_bindings.TryGetValue(key, out list))
            {
                return;
            }
            int index = list.LastIndexOf(handler);
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
            if (list.Count == 0)
            {
                _bindings.Remove(key);
            }
        }

        public static void OnPropChanged(string key, object value, float delay = 0f)
        {
            if (delay > 0f)
            {
                MTActionManager manager = MTActionManager.Instance;
                manager.gameObject.RunActions(new MTDelayTime(delay), new MTCallFunc(() => Notify(key, value)));
                return;
            }
            Notify(key, value);
        }

        private static void Notify(string key, object value)
        {
            List<Action<object>> list;
            if (key == null || !_bindings.TryGetValue(key, out list))
            {
                return;
            }
            foreach (Action<object> handler in list.ToArray())
            {
                handler(value);
            }
        }
    }
}
