// Working replacement of the company framework's MTSequence, written from its callers.
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>
    /// Runs its actions one after another. Time left over in a frame by a finished action goes on
    /// to the next one, so actions of duration 0 run in the same frame as the one before.
    /// </summary>
    public class MTSequence : MTAction
    {
        private readonly MTAction[] _actions;
        private int _index;
        private bool _currentStarted;
        private float _overflow;

        public MTSequence(params MTAction[] actions) : base(TotalDuration(actions))
        {
            _actions = actions ?? new MTAction[0];
        }

        private static float TotalDuration(MTAction[] actions)
        {
            float total = 0f;
            if (actions != null)
            {
                foreach (MTAction action in actions)
                {
                    if (action != null)
                    {
                        total += action.duration;
                    }
                }
            }
            return total;
        }

        public override void Start(GameObject target)
        {
            base.Start(target);
            _index = 0;
            _currentStarted = false;
            _overflow = 0f;
        }

        public override bool Step(float dt)
        {
            elapsed += dt;
            float remaining = dt;
            while (_index < _actions.Length)
            {
                MTAction current = _actions[_index];
                if (current != null)
                {
                    if (!_currentStarted)
                    {
                        current.Start(target);
                        _currentStarted = true;
                    }
                    if (!current.Step(remaining))
                    {
                        return false;
                    }
                    remaining = current.Overflow;
                }
                _index++;
                _currentStarted = false;
            }
            _overflow = remaining;
            return true;
        }

        public override float Overflow
        {
            get { return _overflow; }
        }
    }
}
