// Stand-in for UnityEngine.AnimationState: a clip's name and play time as set or read by the code; it drives nothing.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        public string name { get; set; }

        public float time { get; set; }
    }
}
