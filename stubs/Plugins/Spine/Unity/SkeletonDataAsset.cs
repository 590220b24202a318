// Stand-in for Spine's SkeletonDataAsset and AtlasAsset: the skeleton file is not read; plain lists give the animations, their events and the skins.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        /// <summary>
        /// Length of an animation when the lists below name none.
        /// </summary>
        internal const float DefaultAnimationDuration = 1f;

        public AtlasAsset[] atlasAssets = new AtlasAsset[0];

        // Stand-in data: animationNames[i] lasts animationDurations[i] seconds (the default when
        // missing); event eventNames[i] fires in eventAnimations[i] at eventTimes[i]. With no names,
        // any animation name is found and lasts the default.
        public string[] animationNames = new string[0];
        public float[] animationDurations = new float[0];
        public string[] eventAnimations = new string[0];
        public string[] eventNames = new string[0];
        public float[] eventTimes = new float[0];
        public string[] skinNames = new string[0];

        private SkeletonData _skeletonData;

        public void Clear()
        {
            _skeletonData = null;
        }

        internal SkeletonData GetSkeletonData()
        {
            if (_skeletonData == null)
            {
                _skeletonData = Build(this);
            }

            return _skeletonData;
        }

        internal static SkeletonData Build(SkeletonDataAsset asset)
        {
            SkeletonData data = new SkeletonData();
            if (asset == null || asset.animationNames == null || asset.animationNames.Length == 0)
            {
                data.anyAnimationDuration = DefaultAnimationDuration;
                return data;
            }

            for (int i = 0; i < asset.animationNames.Length; i++)
            {
                bool hasDuration = asset.animationDurations != null && i < asset.animationDurations.Length;
                data.animations.Add(new Spine.Animation(asset.animationNames[i], hasDuration ? asset.animationDurations[i] : DefaultAnimationDuration));
            }

            for (int i = 0; asset.eventNames != null && i < asset.eventNames.Length; i++)
            {
                Spine.Animation animation = i < asset.eventAnimations.Length ? data.FindAnimation(asset.eventAnimations[i]) : null;
                if (animation != null)
                {
                    float time = i < asset.eventTimes.Length ? asset.eventTimes[i] : 0f;
                    animation.events.Add(new Spine.Event(time, new EventData(asset.eventNames[i])));
                }
            }

            if (asset.skinNames != null)
            {
                data.skinNames.AddRange(asset.skinNames);
            }

            return data;
        }
    }

    public class AtlasAsset : ScriptableObject
    {
        /// <summary>
        /// Drops the loaded atlas; the stand-in holds none.
        /// </summary>
        public void Clear()
        {
        }
    }
}
