// Stand-in for Spine's SkeletonData, Animation, Event and EventData: the animations (name, duration, timed events) of a skeleton.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        internal readonly List<Animation> animations = new List<Animation>();
        internal readonly List<string> skinNames = new List<string>();

        /// <summary>
        /// Set for a blank stand-in data asset that lists no animations: then every name is found,
        /// lasting the default duration.
        /// </summary>
        internal float? anyAnimationDuration;

        /// <summary>
        /// Null when the skeleton has no animation of that name.
        /// </summary>
        public Animation FindAnimation(string animationName)
        {
            foreach (Animation animation in animations)
            {
                if (animation.Name == animationName)
                {
                    return animation;
                }
            }

            if (anyAnimationDuration.HasValue && animationName != null)
            {
                Animation animation = new Animation(animationName, anyAnimationDuration.Value);
                animations.Add(animation);
                return animation;
            }

            return null;
        }
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();

        internal Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        public float Duration { get; set; }
    }

    public class EventData
    {
        internal EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Event
    {
        internal readonly float time;

        internal Event(float time, EventData data)
        {
            this.time = time;
            Data = data;
        }

        public EventData Data { get; private set; }
    }

    /// <summary>
    /// Named by Spine's TextureLoader interface in src/Spine/SpineTypes.cs; nothing is loaded.
    /// </summary>
    public class AtlasPage
    {
    }
}
