// Plain stand-in for Spine's Spine.Animation: a named animation of zero length (the art is not here).
namespace Spine
{
    public class Animation
    {
        private readonly string m_Name;
        private readonly float m_Duration;

        public Animation(string name, float duration)
        {
            m_Name = name;
            m_Duration = duration;
        }

        public string Name { get { return m_Name; } }
        public string name { get { return m_Name; } }
        public float Duration { get { return m_Duration; } }
        public float duration { get { return m_Duration; } }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
