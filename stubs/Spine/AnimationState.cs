// Plain stand-in for Spine's Spine.AnimationState. Blank clips last two frames (or the frames the
// game's table gives the clip), looping or not: the events on the first frame after the start,
// Complete on the last.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// The art is blank, so time is counted in frames: each step of an entry comes on its
    /// component's first tick in a later frame than the step before. A non-looping entry fires
    /// its clip's timeline events (SkeletonData.AnimationEvents) on the frame after it starts and
    /// Complete on the frame after that (or on the clip's SkeletonData.AnimationFrames-th frame);
    /// then a queued entry starts. A looping entry stays current
    /// and runs each loop as long as a non-looping entry: its events, then Complete at the loop's
    /// end, where a queued entry starts.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        private readonly AnimationStateData m_Data;
        private readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        public AnimationState(AnimationStateData data)
        {
            m_Data = data;
        }

        public AnimationStateData Data { get { return m_Data; } }

        /// <summary>Removes every Complete handler of the state.</summary>
        public void ResetComplete()
        {
            Complete = null;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, m_Data.SkeletonData.FindAnimation(animationName), loop);
        }

        /// <summary>Replaces the track's entry and its queue at once.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = new TrackEntry(animation, loop);
            Begin(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues an entry after the track's last one; on an empty track it starts now.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, m_Data.SkeletonData.FindAnimation(animationName), loop, delay);
        }

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            TrackEntry entry = new TrackEntry(animation, loop);
            if (last == null)
            {
                Begin(trackIndex, entry);
                return entry;
            }
            while (last.m_Next != null)
            {
                last = last.m_Next;
            }
            last.m_Next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                ClearTrack(i);
            }
        }

        public void ClearTrack(int trackIndex)
        {
            if (GetCurrent(trackIndex) != null)
            {
                SetCurrent(trackIndex, null);
            }
        }

        /// <summary>Advances the tracks; see the class summary for when entries end.</summary>
        public void Update(float delta)
        {
            int frame = UnityEngine.Time.frameCount;
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry entry = m_Tracks[i];
                if (entry == null || entry.m_StepFrame >= frame)
                {
                    continue;
                }
                entry.m_StepFrame = frame;
                if (!entry.m_EventsFired)
                {
                    entry.m_EventsFired = true;
                    entry.m_Steps = 1;
                    FireEvents(entry);
                    continue;
                }
                if (!entry.m_Completed && ++entry.m_Steps < Frames(entry))
                {
                    continue;
                }
                if (!entry.m_Completed)
                {
                    // A loop's end starts the next loop, whose events come again.
                    entry.m_Completed = !entry.Loop;
                    entry.m_EventsFired = !entry.Loop;
                    entry.OnComplete();
                    Complete?.Invoke(entry);
                    if (GetCurrent(i) != entry)
                    {
                        continue;
                    }
                }
                TrackEntry next = entry.m_Next;
                if (next != null)
                {
                    entry.m_Next = null;
                    Begin(i, next);
                }
            }
        }

        private void Begin(int trackIndex, TrackEntry entry)
        {
            entry.m_StepFrame = UnityEngine.Time.frameCount;
            SetCurrent(trackIndex, entry);
        }

        private static int Frames(TrackEntry entry)
        {
            int frames;
            return entry.Animation != null && SkeletonData.AnimationFrames.TryGetValue(entry.Animation.Name, out frames) ? frames : 2;
        }

        private void FireEvents(TrackEntry entry)
        {
            string[] names;
            if (entry.Animation == null || !SkeletonData.AnimationEvents.TryGetValue(entry.Animation.Name, out names) || names == null)
            {
                return;
            }
            foreach (string n in names)
            {
                Event?.Invoke(entry, new Spine.Event(new EventData(n)));
            }
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_Tracks.Count <= trackIndex)
            {
                m_Tracks.Add(null);
            }
            m_Tracks[trackIndex] = entry;
        }
    }
}
