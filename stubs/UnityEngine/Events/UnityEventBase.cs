// Plain stand-in for the engine's UnityEngine.Events.UnityEventBase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        internal void Add(Delegate d)
        {
            if (d != null)
            {
                m_Listeners.Add(d);
            }
        }

        internal void Remove(Delegate d)
        {
            int i = m_Listeners.LastIndexOf(d);
            if (i >= 0)
            {
                m_Listeners.RemoveAt(i);
            }
        }

        internal Delegate[] Snapshot()
        {
            return m_Listeners.ToArray();
        }
    }
}
