// Plain stand-in for Spine's Spine.Unity.SkeletonAnimation.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// World skeleton: nothing is drawn; each Update ticks its AnimationState, so switching
    /// `enabled` off stops it. AnimationName plays on track 0 with the current loop setting.
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        [SerializeField] private string m_AnimationName;
        [SerializeField] private bool m_Loop;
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

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        /// <summary>The name of track 0's animation. Setting a different name starts it (with loop);
        /// null or empty clears the track.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null || entry.Animation == null ? null : entry.Animation.Name;
            }
            set
            {
                if (m_AnimationName == value)
                {
                    return;
                }
                m_AnimationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    AnimationState.ClearTrack(0);
                }
                else
                {
                    AnimationState.SetAnimation(0, value, m_Loop);
                }
            }
        }

        /// <summary>Not a stock Spine member: a check of the skeleton's drawing, and nothing is drawn
        /// here, so it does nothing; it does not stop the skeleton (only `enabled` does).</summary>
        public void CheckEnable(bool enable)
        {
        }

        private void Initialize()
        {
            if (m_AnimationState != null)
            {
                return;
            }
            SkeletonData data = new SkeletonData();
            m_Skeleton = new Skeleton(data);
            m_AnimationState = new AnimationState(new AnimationStateData(data));
            if (!string.IsNullOrEmpty(m_AnimationName))
            {
                m_AnimationState.SetAnimation(0, m_AnimationName, m_Loop);
            }
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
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
