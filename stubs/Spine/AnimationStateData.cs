// Plain stand-in for Spine's Spine.AnimationStateData (mix times are kept but change nothing).
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        private readonly SkeletonData m_SkeletonData;
        private readonly Dictionary<(string, string), float> m_Mixes = new Dictionary<(string, string), float>();

        /// <summary>
        /// A null skeletonData is accepted here; Spine throws on it.
        /// </summary>
        public AnimationStateData(SkeletonData skeletonData)
        {
            m_SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get { return m_SkeletonData; } }

        public float DefaultMix { get; set; }

        public void SetMix(string fromName, string toName, float duration)
        {
            m_Mixes[(fromName, toName)] = duration;
        }
    }
}
