// Plain stand-in for Spine's Spine.TrackEntry: one animation played on a track.
namespace Spine
{
    public class TrackEntry
    {
        internal int m_StartFrame;
        internal bool m_Completed;
        internal TrackEntry m_Next;

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal TrackEntry(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
            Delay = delay;
        }

        public int TrackIndex { get; private set; }
        public Animation Animation { get; private set; }
        public Animation animation { get { return Animation; } }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public TrackEntry Next { get { return m_Next; } }

        internal void OnStart() { Start?.Invoke(this); }
        internal void OnEnd() { End?.Invoke(this); }
        internal void OnComplete() { Complete?.Invoke(this); }
        internal void OnEvent(Spine.Event e) { Event?.Invoke(this, e); }

        public override string ToString()
        {
            return Animation == null ? "<none>" : Animation.Name;
        }
    }
}
