// Plain stand-in for Spine's Spine.Unity.SkeletonGraphic.
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>
    /// UI skeleton: nothing is drawn; each Update ticks its AnimationState.
    /// </summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        private Skeleton m_Skeleton;
        private AnimationState m_AnimationState;

        public AnimationState AnimationState
        {
            get
            {
                Initialize();
                return m_AnimationState;
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize();
                return m_Skeleton;
            }
        }

        public SkeletonData SkeletonData
        {
            get { return Skeleton.Data; }
        }

        private void Initialize()
        {
            if (m_AnimationState != null)
            {
                return;
            }
            // Each graphic gets its own blank SkeletonData; in Spine it comes from the assigned
            // skeleton data asset.
            SkeletonData data = new SkeletonData();
            m_Skeleton = new Skeleton(data);
            m_AnimationState = new AnimationState(new AnimationStateData(data));
        }

        public virtual void Update()
        {
            Update(UnityEngine.Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (m_AnimationState != null)
            {
                m_AnimationState.Update(deltaTime);
            }
        }
    }
}
