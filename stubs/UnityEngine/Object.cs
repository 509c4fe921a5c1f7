// Plain stand-in for the engine's UnityEngine.Object.
namespace UnityEngine
{
    /// <summary>
    /// Names, Instantiate, Destroy and the "destroyed compares equal to null" rule.
    /// </summary>
    public class Object
    {
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && !ReferenceEquals(other, null))
            {
                return false;
            }
            return CompareObjects(this, o);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        private static bool CompareObjects(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.CloneObject(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)EngineHost.CloneObject(original, parent, worldPositionStays);
        }

        // ---- Destroy ----

        /// <summary>Deferred to the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            EngineHost.DestroyDeferred(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored here, so assets are destroyed either way, whereas
            // Unity refuses to destroy an asset unless it is true.
            EngineHost.DestroyNow(obj);
        }

        /// <summary>Scenes are not loaded here, so every object already outlives them.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in EngineHost.EnumerateActiveObjects(typeof(T)))
            {
                return (T)o;
            }
            return null;
        }
    }
}
