// Working replacement of the company framework's MTCallFunc, written from its callers.
using System;
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>Calls a function once, on its first Step.</summary>
    public class MTCallFunc : MTAction
    {
        private readonly Action _func;
        private bool _called;

        public MTCallFunc(Action func) : base(0f)
        {
            _func = func;
        }

        public override void Start(GameObject target)
        {
            base.Start(target);
            _called = false;
        }

        protected override void Apply(float t)
        {
            if (_called)
            {
                return;
            }
            _called = true;
            if (_func != null)
            {
                _func();
            }
        }
    }
}
