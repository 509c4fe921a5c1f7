// Plain stand-in for the engine's UnityEngine.Resources.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The art is not here: a path loads as a placeholder prefab named after its last segment.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> s_Loaded = new Dictionary<string, GameObject>();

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
            }
            return prefab as T;
        }

        internal static void ResetState()
        {
            s_Loaded.Clear();
        }
    }
}
