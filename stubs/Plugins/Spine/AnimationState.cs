// Stand-in for Spine's AnimationState and TrackEntry: tracks play animations over time and fire Start, Complete and timeline events.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            _data = data;
        }

        /// <summary>
        /// Replaces the track's animation; throws for a name the skeleton does not have, as Spine does.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = _data.FindAnimation(animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            }

            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null)
            {
                throw new ArgumentNullException("animation", "animation cannot be null.");
            }

            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }

            TrackEntry entry = new TrackEntry(animation, loop);
            _tracks[trackIndex] = entry;
            if (Start != null)
            {
                Start(entry);
            }

            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            // The cleared entry is dropped with no notice in this stub, unlike Spine, whose
            // ClearTrack raises End for it. An index past the last track is ignored in both.
            if (trackIndex < _tracks.Count)
            {
                _tracks[trackIndex] = null;
            }
        }

        /// <summary>
        /// Advances every track by delta seconds: events whose time is passed fire, then Complete at
        /// the end of each loop (once for an animation that does not loop, which then holds its last frame).
        /// </summary>
        internal void Update(float delta)
        {
            // Timeline events and Complete fire straight from this update in this stub, while
            // Spine's Update only advances time and raises them when the state is applied to a
            // skeleton.
            if (delta <= 0f)
            {
                return;
            }

            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry entry = _tracks[i];
                if (entry == null)
                {
                    continue;
                }

                float last = entry.trackTime;
                entry.trackTime += delta;
                float duration = entry.Animation.Duration;
                if (!entry.Loop && last >= duration && last > 0f)
                {
                    continue;
                }

                foreach (Event e in entry.Animation.events)
                {
                    if (EventPassed(e.time, last, entry.trackTime, duration, entry.Loop) && _tracks[i] == entry && Event != null)
                    {
                        Event(entry, e);
                    }
                }

                int completions = CompletedLoops(last, entry.trackTime, duration, entry.Loop);
                for (int n = 0; n < completions && _tracks[i] == entry; n++)
                {
                    if (Complete != null)
                    {
                        Complete(entry);
                    }
                }
            }
        }

        private static bool EventPassed(float time, float last, float now, float duration, bool loop)
        {
            if (!loop || duration <= 0f)
            {
                return time >= last && time < now;
            }

            float loopStart = (float)Math.Floor(last / duration) * duration;
            for (float t = loopStart + time; t < now; t += duration)
            {
                if (t >= last)
                {
                    return true;
                }
            }

            return false;
        }

        private static int CompletedLoops(float last, float now, float duration, bool loop)
        {
            if (!loop)
            {
                return last < duration && now >= duration || duration <= 0f && last == 0f ? 1 : 0;
            }

            if (duration <= 0f)
            {
                return 1;
            }

            return (int)Math.Floor(now / duration) - (int)Math.Floor(last / duration);
        }
    }

    public class TrackEntry
    {
        internal float trackTime;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; private set; }

        public bool Loop { get; set; }
    }
}
