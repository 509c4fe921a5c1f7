// Working replacement of the company framework's MTScaleTo, written from its callers.
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>Changes the target's local scale to (sx, sy, sz) over the duration.</summary>
    public class MTScaleTo : MTAction
    {
        private readonly Vector3 _to;
        private Vector3 _from;

        public MTScaleTo(float duration, float sx, float sy, float sz) : base(duration)
        {
            _to = new Vector3(sx, sy, sz);
        }

        public override void Start(GameObject target)
        {
            base.Start(target);
            if (target != null)
            {
                _from = target.transform.localScale;
            }
        }

        protected override void Apply(float t)
        {
            if (target == null)
            {
                return;
            }
            target.transform.localScale = _from + (_to - _from) * t;
        }
    }
}
