// Plain stand-in for Spine's Spine.Event (an animation's timeline event).
namespace Spine
{
    public class Event
    {
        private readonly EventData m_Data;

        public Event(EventData data)
        {
            m_Data = data;
        }

        public EventData Data { get { return m_Data; } }
    }
}
