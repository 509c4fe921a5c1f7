// Plain stand-in for Spine's Spine.TrackEntry: one animation played on a track.
namespace Spine
{
    public class TrackEntry
    {
        // The frame of the entry's last step (its start, its events, its Complete).
        internal int m_StepFrame;
        internal bool m_EventsFired;
        // The steps since the events fired (the events' own counts as 1).
        internal int m_Steps;
        internal bool m_Completed;
        internal TrackEntry m_Next;

        public event AnimationState.TrackEntryDelegate Complete;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; private set; }
        public Animation animation { get { return Animation; } }
        public bool Loop { get; private set; }

        internal void OnComplete() { Complete?.Invoke(this); }
    }
}
