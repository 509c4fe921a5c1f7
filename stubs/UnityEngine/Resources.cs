// Plain stand-in for the engine's UnityEngine.Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The art is not here: a path loads as a blank object named after its last segment (a
    /// placeholder prefab for GameObject).
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            Object cached;
            if (s_Loaded.TryGetValue((path, systemTypeInstance), out cached) && cached != null)
            {
                return cached;
            }
            string bareName = path;
            int slash = bareName.LastIndexOf('/');
            if (slash >= 0)
            {
                bareName = bareName.Substring(slash + 1);
            }
            Object result = null;
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
            {
                result = EngineHost.CreatePlaceholder(bareName);
            }
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                result = EngineHost.CreatePlaceholder(bareName).GetComponent(systemTypeInstance);
            }
            else if (!systemTypeInstance.IsAbstract && systemTypeInstance.GetConstructor(Type.EmptyTypes) != null)
            {
                result = (Object)Activator.CreateInstance(systemTypeInstance);
                result.name = bareName;
            }
            if (result != null)
            {
                s_Loaded[(path, systemTypeInstance)] = result;
            }
            return result;
        }

        public static void UnloadUnusedAssets()
        {
        }

        internal static void ResetState()
        {
            s_Loaded.Clear();
        }
    }
}
