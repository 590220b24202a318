// Stand-in for Spine's SkeletonRenderer, SkeletonAnimation and SkeletonAnimator components: they hold the skeleton and play its animation state on the frame loop; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        [System.NonSerialized]
        public Skeleton skeleton;

        [System.NonSerialized]
        public bool valid;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        /// <summary>
        /// Builds the skeleton from the data asset; with overwrite it is rebuilt. A missing data asset
        /// counts as a blank one.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }

            SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData() : SkeletonDataAsset.Build(null);
            skeleton = new Skeleton(data);
            valid = true;
        }

        public virtual void Awake()
        {
            Initialize(false);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [System.NonSerialized]
        public Spine.AnimationState state;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }

            base.Initialize(overwrite);
            state = new Spine.AnimationState(skeleton.Data);
        }

        public virtual void Update()
        {
            if (valid)
            {
                state.Update(Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Posed by a Mecanim Animator in Unity; here it only holds its skeleton.
    /// </summary>
    public class SkeletonAnimator : SkeletonRenderer
    {
    }
}
