// Part of the plain engine stand-in: calls message methods by name.
using System;
using System.Collections;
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

        private static MethodInfo FindByName(Type type, string name, int arity)
        {
            MethodInfo mi;
            var key = (type, name, arity);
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
                        && candidate.GetParameters().Length == arity)
                    {
                        mi = candidate;
                        break;
                    }
                }
            }
            s_ByName[key] = mi;
            return mi;
        }

        /// <summary>Calls a no-argument method by name (Invoke); false when there is none.</summary>
        internal static bool CallByName(MonoBehaviour target, string name)
        {
            MethodInfo mi = FindByName(target.GetType(), name, 0);
            if (mi == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                return false;
            }
            Call(target, mi);
            return true;
        }

        /// <summary>SendMessage: the one-argument form when a value is given and such a method exists,
        /// else the no-argument form.</summary>
        internal static bool SendByName(MonoBehaviour target, string name, object value, bool hasValue)
        {
            if (hasValue)
            {
                MethodInfo one = FindByName(target.GetType(), name, 1);
                if (one != null)
                {
                    Type p = one.GetParameters()[0].ParameterType;
                    if (value == null ? !p.IsValueType : p.IsInstanceOfType(value))
                    {
                        Call(target, one, value);
                        return true;
                    }
                }
            }
            MethodInfo none = FindByName(target.GetType(), name, 0);
            if (none != null)
            {
                Call(target, none);
                return true;
            }
            return false;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            MethodInfo mi = value != null ? FindByName(target.GetType(), name, 1) : null;
            object result;
            if (mi != null)
            {
                result = Call(target, mi, value);
            }
            else
            {
                mi = FindByName(target.GetType(), name, 0);
                result = mi == null ? null : Call(target, mi);
            }
            return result as IEnumerator;
        }
    }
}
