// Plain stand-in for Spine's Spine.EventData.
namespace Spine
{
    public class EventData
    {
        private readonly string m_Name;

        /// <summary>
        /// Null names pass; Spine throws.
        /// </summary>
        public EventData(string name)
        {
            m_Name = name;
        }

        public string Name { get { return m_Name; } }
    }
}
