// Plain stand-in for Spine's Spine.Skeleton (nothing is posed or drawn).
namespace Spine
{
    public class Skeleton
    {
        private readonly SkeletonData m_Data;

        public Skeleton(SkeletonData data)
        {
            m_Data = data;
        }

        public SkeletonData Data { get { return m_Data; } }

        public void SetSkin(string skinName)
        {
        }

        public void SetToSetupPose()
        {
        }
    }
}
