// Plain stand-in for CinemaDirector's Cutscene.
using System;
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// There is no timeline here: a played cutscene plays through in its first Update of a later
    /// frame, calling Execute by name on the behaviours of its object and children that have one, in
    /// hierarchy order, and then raises Finished; a stopped one runs none.
    /// </summary>
    public class Cutscene : MonoBehaviour
    {
        private bool m_Playing;
        private int m_PlayFrame;

        /// <summary>Stand-in callback (the stock event type is the game's CutsceneHandler).</summary>
        public event Action Finished;

        public void Play()
        {
            m_Playing = true;
            m_PlayFrame = UnityEngine.Time.frameCount;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        private void Update()
        {
            if (m_Playing && UnityEngine.Time.frameCount > m_PlayFrame)
            {
                Finish();
            }
        }

        private void Finish()
        {
            m_Playing = false;
            foreach (MonoBehaviour step in GetComponentsInChildren<MonoBehaviour>())
            {
                EngineMessages.SendByName(step, "Execute");
            }
            Action handler = Finished;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
