// Working replacement of the company framework's MTAction, written from its callers.
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>
    /// A timed change of a GameObject, advanced frame by frame by MTActionManager. Start binds it
    /// to its target and resets it; Step advances it and tells when it has finished. An action
    /// with duration 0 finishes on its first Step.
    /// </summary>
    public abstract class MTAction
    {
        private const double Epsilon = 1e-5;

        protected GameObject target;
        protected double elapsed;

        protected MTAction(float duration)
        {
            this.duration = duration > 0f ? duration : 0f;
        }

        public float duration { get; protected set; }

        public virtual void Start(GameObject target)
        {
            this.target = target;
            elapsed = 0;
        }

        /// <summary>Advances the action by dt seconds; true once it has finished.</summary>
        public virtual bool Step(float dt)
        {
            elapsed += dt;
            bool done = elapsed + Epsilon >= duration;
            float t = done || duration <= 0f ? 1f : (float)(elapsed / duration);
            Apply(t);
            return done;
        }

        /// <summary>Time of the last Step left over after the action finished.</summary>
        public virtual float Overflow
        {
            get { return elapsed > duration ? (float)(elapsed - duration) : 0f; }
        }

        /// <summary>Sets the target's state for progress t (0 to 1).</summary>
        protected virtual void Apply(float t)
        {
        }
    }
}
