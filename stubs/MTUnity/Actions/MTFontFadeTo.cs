// Working replacement of the company framework's MTFontFadeTo, written from its callers.
using UnityEngine;
using UnityEngine.UI;

namespace MTUnity.Actions
{
    /// <summary>Fades the alpha of the target's Text color to a value over the duration.</summary>
    public class MTFontFadeTo : MTAction
    {
        private readonly float _toAlpha;
        private float _fromAlpha;
        private Text _text;

        public MTFontFadeTo(float duration, float alpha) : base(duration)
        {
            _toAlpha = alpha;
        }

        public override void Start(GameObject target)
        {
            base.Start(target);
            _text = target != null ? target.GetComponent<Text>() : null;
            if (_text != null)
            {
                _fromAlpha = _text.color.a;
            }
        }

        protected override void Apply(float t)
        {
            if (_text == null)
            {
                return;
            }
            Color color = _text.color;
            color.a = _fromAlpha + (_toAlpha - _fromAlpha) * t;
            _text.color = color;
        }
    }
}
