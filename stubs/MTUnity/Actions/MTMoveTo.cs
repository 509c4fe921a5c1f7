// Working replacement of the company framework's MTMoveTo, written from its callers.
using UnityEngine;

namespace MTUnity.Actions
{
    /// <summary>
    /// Moves the target in a straight line to a position over the duration. With world true the
    /// position is a world position (Transform.position), else a local one (localPosition).
    /// </summary>
    public class MTMoveTo : MTAction
    {
        private readonly Vector3 _to;
        private readonly bool _world;
        private Vector3 _from;

        public MTMoveTo(float duration, Vector3 position, bool world) : base(duration)
        {
            _to = position;
            _world = world;
        }

        public override void Start(GameObject target)
        {
            base.Start(target);
            if (target != null)
            {
                _from = _world ? target.transform.position : target.transform.localPosition;
            }
        }

        protected override void Apply(float t)
        {
            if (target == null)
            {
                return;
            }
            Vector3 position = _from + (_to - _from) * t;
            if (_world)
            {
                target.transform.position = position;
            }
            else
            {
                target.transform.localPosition = position;
            }
        }
    }
}
