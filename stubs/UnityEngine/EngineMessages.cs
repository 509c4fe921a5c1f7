// Part of the plain engine stand-in: calls message methods by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Finds Awake, Update, Invoke and SendMessage targets by name on any access level, caching the
    /// lookups per type.
    /// </summary>
    internal static class EngineMessages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Only these nine messages are looked up, with OnApplicationPause taking a bool and the
        /// rest taking no arguments. Unity also sends others, such as FixedUpdate, OnGUI and the
        /// collision and trigger messages, and this class finds none of them.
        /// </summary>
        internal sealed class Messages
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
            public MethodInfo OnApplicationPause;
            public MethodInfo OnApplicationQuit;
        }

        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_ByName = new Dictionary<(Type, string, int), MethodInfo>();

        internal static Messages For(Type type)
        {
            Messages m;
            if (!s_Messages.TryGetValue(type, out m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake", Type.EmptyTypes),
                    OnEnable = Find(type, "OnEnable", Type.EmptyTypes),
                    Start = Find(type, "Start", Type.EmptyTypes),
                    Update = Find(type, "Update", Type.EmptyTypes),
                    LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes),
                    OnDisable = Find(type, "OnDisable", Type.EmptyTypes),
                    OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes),
                    OnApplicationPause = Find(type, "OnApplicationPause", new[] { typeof(bool) }),
                    OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes),
                };
                s_Messages[type] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type type, string name, Type[] args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, Flags, null, args, null);
                if (mi != null && !mi.IsGenericMethodDefinition)
                {
                    return mi;
                }
            }
            return null;
        }

        /// <summary>Calls a message; an exception is logged as the engine does and the call returns null.</summary>
        internal static object Call(MonoBehaviour target, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        private static MethodInfo FindByName(Type type, string name, int argCount)
        {
            MethodInfo mi;
            var key = (type, name, argCount);
            if (s_ByName.TryGetValue(key, out mi))
            {
                return mi;
            }
            mi = null;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(Flags))
                {
                    if (candidate.Name == name && !candidate.IsGenericMethodDefinition
                        && candidate.GetParameters().Length == argCount)
                    {
                        mi = candidate;
                        break;
                    }
                }
            }
            s_ByName[key] = mi;
            return mi;
        }

        /// <summary>Invoke: calls a no-argument method by name, with an error when there is none.</summary>
        internal static void CallByName(MonoBehaviour target, string name)
        {
            if (!SendByName(target, name))
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
            }
        }

        /// <summary>SendMessage: calls a no-argument method by name; false when there is none.</summary>
        internal static bool SendByName(MonoBehaviour target, string name)
        {
            MethodInfo mi = FindByName(target.GetType(), name, 0);
            if (mi == null)
            {
                return false;
            }
            Call(target, mi);
            return true;
        }

        /// <summary>SendMessage with a value: a one-parameter method gets it, a no-argument one ignores it.</summary>
        internal static bool SendByName(MonoBehaviour target, string name, object value)
        {
            MethodInfo mi = FindByName(target.GetType(), name, 1);
            if (mi == null)
            {
                return SendByName(target, name);
            }
            Call(target, mi, value);
            return true;
        }
    }
}
