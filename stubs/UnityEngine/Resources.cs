// Plain stand-in for the engine's UnityEngine.Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The art is not here: a path loads as a placeholder prefab named after its last segment.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> s_Loaded = new Dictionary<string, GameObject>();

        /// <summary>Not an engine API: gives a new placeholder what the art's prefab holds; the
        /// game's loader hands it over with its blank-prefab table.</summary>
        public static Action<GameObject> placeholderFiller;

        public static T Load<T>(string path) where T : Object
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            GameObject prefab;
            if (!s_Loaded.TryGetValue(path, out prefab) || prefab == null)
            {
                prefab = EngineHost.CreatePlaceholder(path.Substring(path.LastIndexOf('/') + 1));
                s_Loaded[path] = prefab;
                if (placeholderFiller != null)
                {
                    placeholderFiller(prefab);
                }
            }
            return prefab as T;
        }

        internal static void ResetState()
        {
            s_Loaded.Clear();
            placeholderFiller = null;
        }
    }
}
