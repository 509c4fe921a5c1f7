// Plain stand-in for Spine's Spine.Unity.SkeletonExtensions (posing does nothing: nothing is drawn).
namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        public static void PoseWithAnimation(this Skeleton skeleton, string animationName, float time, bool loop = false)
        {
        }

        public static void PoseWithAnimation(this Skeleton skeleton, Animation animation, float time, bool loop = false)
        {
        }
    }
}
