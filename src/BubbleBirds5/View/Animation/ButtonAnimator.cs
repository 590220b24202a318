using UnityEngine;

namespace BubbleBirds5.View.Animation
{
    /// <summary>
    /// Plays a named clip of the button's Animation after a delay and again at a fixed interval,
    /// until stopped.
    /// </summary>
    public class ButtonAnimator : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Animation _animation;

        private string _clipName;

        /// <summary>
        /// Plays the clip after delay seconds, then every interval seconds.
        /// </summary>
        public void Play(string clipName, float delay, float interval)
        {
            _clipName = clipName;
            CancelInvoke("PlayClip");
            InvokeRepeating("PlayClip", delay, interval);
        }

        public void Stop()
        {
            CancelInvoke("PlayClip");
        }

        private void PlayClip()
        {
            if (_animation != null)
                _animation.Play(_clipName);
        }
    }
}
