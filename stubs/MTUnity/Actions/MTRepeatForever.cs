// Working replacement of the company framework's repeat-forever action (MTRepeatForever), written from its callers.
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>Runs an action again each time it finishes, until stopped.</summary>
    internal class MTRepeatForever : MTAction
    {
        private const int MaxRepeatsPerStep = 1000;
        private readonly MTAction _action;

        public MTRepeatForever(MTAction action) : base(0f)
        {
            _action = action;
        }

        public override void Start(GameObject target)
        {
            base.Start(target);
            _action.Start(target);
        }

        public override bool Step(float dt)
        {
            float remaining = dt;
            for (int i = 0; i < MaxRepeatsPerStep; i++)
            {
                if (!_action.Step(remaining))
                {
                    return false;
                }
                remaining = _action.Overflow;
                _action.Start(target);
                // An action that takes no time repeats once a frame.
                if (_action.duration <= 0f || remaining <= 0f)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
