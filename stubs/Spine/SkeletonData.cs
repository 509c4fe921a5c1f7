// Plain stand-in for Spine's Spine.SkeletonData: any animation name is found; the timeline events
// of the clips are those the game hands over from its own table (the art that holds them is not here).
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        /// <summary>Stand-in setting, not a Spine API: the timeline events each clip holds, by clip
        /// name, in the order they fire. The game's loader fills it when it reads its table of the
        /// art; a clip not listed has none.</summary>
        public static readonly Dictionary<string, string[]> AnimationEvents = new Dictionary<string, string[]>();

        /// <summary>Stand-in setting, not a Spine API: the frames a clip lasts from its start to its
        /// Complete, by clip name, from the same table; a clip not listed lasts 2.</summary>
        public static readonly Dictionary<string, int> AnimationFrames = new Dictionary<string, int>();

        private readonly Dictionary<string, Animation> m_Animations = new Dictionary<string, Animation>();

        /// <summary>Never null: the blank art is taken to hold every animation asked for.</summary>
        public Animation FindAnimation(string animationName)
        {
            if (animationName == null)
            {
                return null;
            }
            Animation animation;
            if (!m_Animations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName);
                m_Animations[animationName] = animation;
            }
            return animation;
        }
    }
}
