// Plain stand-in for the engine's UnityEngine.Transform.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A parent/child tree with local position, rotation and scale; world values are derived
    /// through the parents.
    /// </summary>
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here, where
            // Unity throws a UnityException.
            return m_Children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (m_Destroyed)
            {
                return;
            }
            if (!ReferenceEquals(p, null) && p.m_Destroyed)
            {
                p = null;
            }
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children.");
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;

            DetachFromParent();
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
            else if (!m_GameObject.m_IsAsset)
            {
                EngineHost.s_Roots.Add(m_GameObject);
            }

            if (worldPositionStays)
            {
                rotation = worldRot;
                position = worldPos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            EngineHost.RefreshHierarchy(m_GameObject);
        }

        internal void DetachFromParent()
        {
            if (m_Parent != null)
            {
                EngineHost.RemoveRef(m_Parent.m_Children, this);
                m_Parent = null;
            }
            else
            {
                EngineHost.RemoveRef(EngineHost.s_Roots, m_GameObject);
            }
        }

        public bool IsChildOf(Transform p)
        {
            Transform t = this;
            while (t != null)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
                t = t.m_Parent;
            }
            return false;
        }

        private List<Transform> Siblings()
        {
            if (m_Parent != null)
            {
                return m_Parent.m_Children;
            }
            return null;
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings();
            if (siblings != null)
            {
                EngineHost.RemoveRef(siblings, this);
                siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            }
            else if (EngineHost.RemoveRef(EngineHost.s_Roots, m_GameObject))
            {
                EngineHost.s_Roots.Insert(Mathf.Clamp(index, 0, EngineHost.s_Roots.Count), m_GameObject);
            }
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>Finds a child by name or "a/b" path, inactive children included. On a placeholder a
        /// missing child is made blank on first ask.</summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform t = this;
            foreach (string segment in n.Split('/'))
            {
                if (segment.Length == 0)
                {
                    continue;
                }
                Transform next = t.FindChildNamed(segment);
                if (next == null)
                {
                    if (!t.m_GameObject.m_IsPlaceholder)
                    {
                        return null;
                    }
                    next = EngineHost.CreateChildPlaceholder(t, segment).m_Transform;
                }
                t = next;
            }
            return t;
        }

        internal Transform FindExisting(string n)
        {
            Transform t = this;
            foreach (string segment in n.Split('/'))
            {
                if (segment.Length == 0)
                {
                    continue;
                }
                t = t.FindChildNamed(segment);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        private Transform FindChildNamed(string n)
        {
            foreach (Transform child in m_Children)
            {
                if (!child.m_Destroyed && child.name == n)
                {
                    return child;
                }
            }
            return null;
        }

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        /// <summary>
        /// World values here are built from rotation and lossyScale alone. So a rotated child under
        /// a non-uniformly scaled parent gets no skew, unlike Unity, whose matrices do skew it.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
