/*
 * Unity-side Spine contracts for components that expose animation state, skeletons, data assets
 * and renderers, with bone-update events, a mesh buffer struct and its delegate. Later blocks add
 * an example body-state enum and an event delegate.
 */
namespace Spine.Unity
{
    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    public interface IHasSkeletonComponent
    {
        ISkeletonComponent SkeletonComponent { get; }
    }

    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    public interface IHasSkeletonRenderer
    {
        SkeletonRenderer SkeletonRenderer { get; }
    }

    public interface ISkeletonAnimation
    {
        /// <summary>
        /// Handlers receive an ISkeletonAnimation argument, so one handler can tell several
        /// skeletons apart.
        /// </summary>
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;
        Skeleton Skeleton { get; }
    }

    public interface ISkeletonComponent
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
        Skeleton Skeleton { get; }
    }

    public struct MeshGeneratorBuffers
    {
        public int vertexCount;
        public UnityEngine.Vector3[] vertexBuffer;
        public UnityEngine.Vector2[] uvBuffer;
        public UnityEngine.Color32[] colorBuffer;
        public MeshGenerator meshGenerator;
    }

    /// <summary>
    /// The struct is passed by value: a handler's change to vertexCount stays local, but writes
    /// into the arrays reach the caller's buffers.
    /// </summary>
    public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);

    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
}

namespace Spine.Unity.Examples
{
    public enum SpineBeginnerBodyState
    {
        Idle,
        Running,
        Jumping,
    }
}

namespace Spine.Unity.Playables
{
    /// <summary>
    /// Event resolves through the enclosing Spine namespaces, since this block has no usings.
    /// </summary>
    public delegate void SpineEventDelegate(Event e);
}
