// Plain stand-in for Spine's Spine.Animation: a named animation of zero length (the art is not here).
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
