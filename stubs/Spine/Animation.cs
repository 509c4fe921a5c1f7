// Plain stand-in for Spine's Spine.Animation: a named animation whose duration reads 0 (the art is
// not here; AnimationState counts an entry's steps in frames).
namespace Spine
{
    public class Animation
    {
        private readonly string m_Name;

        public Animation(string name)
        {
            m_Name = name;
        }

        public string Name { get { return m_Name; } }
        public string name { get { return m_Name; } }
        public float duration { get { return 0f; } }
    }
}
