// Plain stand-in for Spine's Spine.Event (an animation's timeline event).
namespace Spine
{
    public class Event
    {
        private readonly EventData m_Data;
        private readonly float m_Time;

        public Event(float time, EventData data)
        {
            m_Time = time;
            m_Data = data;
        }

        public EventData Data { get { return m_Data; } }
        public float Time { get { return m_Time; } }

        public override string ToString()
        {
            return m_Data == null ? string.Empty : m_Data.Name;
        }
    }
}
