// Plain stand-in for the engine's UnityEngine.MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Invoke timers and coroutines run by EngineHost.RunFrame; lifecycle messages are found by
    /// name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_LiveEnabled;
        internal bool m_Ready;
        internal bool m_BeingDestroyed;

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvokes(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineHost.IsInvoking(this, methodName);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineHost.StopCoroutine(this, routine);
        }
    }
}
