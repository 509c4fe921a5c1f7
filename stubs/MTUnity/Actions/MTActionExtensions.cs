// Working replacement of the company framework's MTActionExtensions, written from its callers.
using UnityEngine;

namespace MTUnity.Actions
{
    public static class MTActionExtensions
    {
        /// <summary>Starts an action on the object, beside any it is already running.</summary>
        public static void RunAction(this GameObject target, MTAction action)
        {
            if (target == null || action == null)
            {
                return;
            }
            MTActionManager.Instance.AddAction(target, action);
        }

        /// <summary>Starts the actions on the object as one sequence.</summary>
        public static void RunActions(this GameObject target, params MTAction[] actions)
        {
            RunAction(target, new MTSequence(actions));
        }

        /// <summary>Runs the actions as a sequence over and over until stopped.</summary>
        public static void RepeatForever(this GameObject target, params MTAction[] actions)
        {
            RunAction(target, new MTRepeatForever(new MTSequence(actions)));
        }

        public static void StopAllActions(this GameObject target)
        {
            MTActionManager manager = MTActionManager.Live;
            if (manager != null && target is object)
            {
                manager.RemoveAllActions(target);
            }
        }

        /// <summary>True while the object has actions that have not finished (paused ones included).</summary>
        public static bool IsRunning(this GameObject target)
        {
            MTActionManager manager = MTActionManager.Live;
            return manager != null && target is object && manager.HasActions(target);
        }
    }
}
