// Plain stand-in for Spine's Spine.AnimationState.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// The art is blank, so every animation has zero length: a non-looping entry ends on the first
    /// tick in a later frame than the one it started in (its component's next Update), firing its
    /// registered events (SkeletonData.AnimationEvents) and Complete; then a queued entry starts.
    /// Looping entries never complete.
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
                if (entry == null || entry.m_StartFrame >= frame)
                {
                    continue;
                }
                if (!entry.Loop && !entry.m_Completed)
                {
                    entry.m_Completed = true;
                    FireEvents(entry);
                    if (GetCurrent(i) != entry)
                    {
                        continue;
                    }
                    entry.OnComplete();
                    Complete?.Invoke(entry);
                    if (GetCurrent(i) != entry)
                    {
                        continue;
                    }
                }
                TrackEntry next = entry.m_Next;
                if (next != null && (entry.m_Completed || entry.Loop))
                {
                    entry.m_Next = null;
                    Begin(i, next);
                }
            }
        }

        private void Begin(int trackIndex, TrackEntry entry)
        {
            entry.m_StartFrame = UnityEngine.Time.frameCount;
            SetCurrent(trackIndex, entry);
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
