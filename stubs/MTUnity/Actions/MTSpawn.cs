// Working replacement of the company framework's MTSpawn, written from its callers.
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>Runs its actions side by side; it finishes when the longest has finished.</summary>
    public class MTSpawn : MTAction
    {
        private readonly MTAction[] _actions;
        private bool[] _done;

        public MTSpawn(params MTAction[] actions) : base(LongestDuration(actions))
        {
            _actions = actions ?? new MTAction[0];
            _done = new bool[_actions.Length];
        }

        private static float LongestDuration(MTAction[] actions)
        {
            float longest = 0f;
            if (actions != null)
            {
                foreach (MTAction action in actions)
                {
                    if (action != null && action.duration > longest)
                    {
                        longest = action.duration;
                    }
                }
            }
            return longest;
        }

        public override void Start(GameObject target)
        {
            base.Start(target);
            _done = new bool[_actions.Length];
            for (int i = 0; i < _actions.Length; i++)
            {
                if (_actions[i] == null)
                {
                    _done[i] = true;
                }
                else
                {
                    _actions[i].Start(target);
                }
            }
        }

        public override bool Step(float dt)
        {
            elapsed += dt;
            bool allDone = true;
            for (int i = 0; i < _actions.Length; i++)
            {
                if (_done[i])
                {
                    continue;
                }
                _done[i] = _actions[i].Step(dt);
                if (!_done[i])
                {
                    allDone = false;
                }
            }
            return allDone;
        }
    }
}
