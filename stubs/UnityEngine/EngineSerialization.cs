// Part of the plain engine stand-in: serialized fields as a prefab or scene would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Public or [SerializeField] fields: blank placeholders for null object references, and the
    /// field copy that Instantiate makes.
    /// </summary>
    internal static class EngineSerialization
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxFillDepth = 3;
        private const int MaxCopyDepth = 10;

        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        [ThreadStatic] private static int s_FillDepth;

        /// <summary>Serialized fields from the type down to (not including) Component.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (IsSerialized(f) && IsSerializableType(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0)
            {
                return false;
            }
            if (f.IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                return f.IsDefined(typeof(SerializeField), false);
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            return IsSerializableElement(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsPointer || t.IsByRef || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            // Any struct declared outside the core library passes here even without
            // [Serializable], whereas Unity serializes a custom struct only when it carries that
            // attribute.
            if (t.IsValueType)
            {
                return true;
            }
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        private static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? string.Empty;
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal)
                || ns == "Spine" || ns.StartsWith("Spine.", StringComparison.Ordinal)
                || ns == "CinemaDirector";
        }

        // ---- placeholders for null references ----

        /// <summary>Fills null serialized reference fields of a new component with blank placeholders
        /// (a child object named after the field), null arrays with empty ones.</summary>
        internal static void FillSerializedFields(Component c)
        {
            if (s_FillDepth >= MaxFillDepth)
            {
                return;
            }
            s_FillDepth++;
            try
            {
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    if (IsEngineType(f.DeclaringType) || f.IsDefined(typeof(HideInInspector), false))
                    {
                        continue;
                    }
                    object current = f.GetValue(c);
                    if (current != null)
                    {
                        continue;
                    }
                    // Unity leaves an unassigned GameObject, Sprite or component reference field
                    // null. Here such a field gets a new placeholder named after the field
                    // instead, and for GameObject and component fields that placeholder is a child
                    // object.
                    object value = BlankFor(c, f);
                    if (value != null)
                    {
                        f.SetValue(c, value);
                    }
                }
            }
            finally
            {
                s_FillDepth--;
            }
        }

        private static object BlankFor(Component owner, FieldInfo f)
        {
            Type t = f.FieldType;
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (t == typeof(GameObject))
            {
                return ChildFor(owner, f);
            }
            if (t == typeof(Sprite))
            {
                return new Sprite { name = f.Name };
            }
            if (typeof(Component).IsAssignableFrom(t) && EngineHost.CanCreateBlank(t))
            {
                GameObject child = ChildFor(owner, f);
                if (typeof(Transform).IsAssignableFrom(t))
                {
                    return child.transform;
                }
                return child.GetComponent(t);
            }
            return null;
        }

        private static GameObject ChildFor(Component owner, FieldInfo f)
        {
            return EngineHost.CreateChildPlaceholder(owner.transform, f.Name);
        }

        // ---- Instantiate field copy ----

        /// <summary>Copies the serialized fields of a component onto its clone; references into the
        /// cloned hierarchy are pointed at their clones.</summary>
        internal static void CopySerializedFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value;
                if (TryClone(f.GetValue(source), f.FieldType, map, 0, out value))
                {
                    f.SetValue(target, value);
                }
            }
        }

        private static bool TryClone(object value, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            if (value == null)
            {
                return true;
            }
            if (value is Object uo)
            {
                Object mapped;
                result = map.TryGetValue(uo, out mapped) ? mapped : uo;
                return true;
            }
            Type t = value.GetType();
            // A struct is kept as one boxed value, so object references held inside it still point
            // at the originals after Instantiate, whereas Unity remaps such nested references to
            // their clones.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType)
            {
                result = value;
                return true;
            }
            if (depth >= MaxCopyDepth)
            {
                return true;
            }
            if (value is Array array)
            {
                Type elem = t.GetElementType();
                Array copy = Array.CreateInstance(elem, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryClone(array.GetValue(i), elem, map, depth + 1, out item))
                    {
                        copy.SetValue(item, i);
                    }
                }
                result = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = t.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object c;
                    TryClone(item, elem, map, depth + 1, out c);
                    copy.Add(c);
                }
                result = copy;
                return true;
            }
            if (!IsSerializableElement(t))
            {
                return false;
            }
            object instance;
            try
            {
                instance = Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(t);
            }
            foreach (FieldInfo f in SerializedFields(t))
            {
                object v;
                if (TryClone(f.GetValue(value), f.FieldType, map, depth + 1, out v))
                {
                    f.SetValue(instance, v);
                }
            }
            result = instance;
            return true;
        }
    }
}
