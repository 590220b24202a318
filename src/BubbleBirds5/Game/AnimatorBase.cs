/*
 * Base MonoBehaviour for element animators. It tracks the current animation type, the Play or Stop
 * state and a completion flag, and reports transitions to four callbacks, one per kind. Each
 * setter replaces the stored callback. Subclasses call base.StartAnimation to enter Play and later
 * call CompleteAnimation. The _isCompletedAnim guard lets the completion callback fire at most
 * once per start, and none after StopAnimation. Completion leaves CurrentAnimationState at Play;
 * only StopAnimation sets it back to Stop.
 */
using System;
using BubbleBirds5.SpineAnim.Animations;

namespace BubbleBirds5.Game
{
    public abstract class AnimatorBase : UnityEngine.MonoBehaviour, IAnimator
    {
        private Action<int, object> _completeCallback;
        private Action<int, object> _playCallback;
        private Action<int, object> _stopCallback;
        private Action<int, object> _customCallback;

        private object _data;
        private bool _isDestroyedAnim;

        private AnimationState _currentAnimationState = AnimationState.Stop;
        /// <summary>
        /// -1 means no animation. StopAnimation restores it after firing the stop callback.
        /// </summary>
        private int _currentAnimationType = -1;
        private bool _isCompletedAnim = true;

        public abstract AnimSourceType SourceTypeAnim { get; }

        public bool IsCompletedAnim { get { return _isCompletedAnim; } }

        public AnimationState CurrentAnimationState { get { return _currentAnimationState; } }

        public int CurrentAnimation { get { return _currentAnimationType; } }

        /// <summary>
        /// Enum.ToObject accepts any integer, named or not. Failures, such as T not being an enum,
        /// are rethrown as a plain Exception with a message.
        /// </summary>
        public static T ConvertType<T>(int typeAnim)
        {
            try
            {
                return (T)Enum.ToObject(typeof(T), typeAnim);
            }
            catch
            {
                throw new Exception("Cannot covert " + typeAnim + " to " + typeof(T));
            }
        }

        public void SetCompleteCallback(Action<int, object> callback)
        {
            _completeCallback = callback;
        }

        public void SetPlayCallback(Action<int, object> callback)
        {
            _playCallback = callback;
        }

        public void SetStopCallback(Action<int, object> callback)
        {
            _stopCallback = callback;
        }

        public void SetCustomCallback(Action<int, object> callback)
        {
            _customCallback = callback;
        }

        /// <summary>
        /// Forwards to OnReInitAnimator, which does nothing unless a subclass overrides it.
        /// </summary>
        public void ReInit(object data = null)
        {
            OnReInitAnimator(data);
        }

        public virtual void OnInitAnimator(object data = null)
        {
        }

        public virtual void OnReInitAnimator(object data = null)
        {
        }

        public virtual void StartAnimation(int animationType, object data)
        {
            _data = data;
            _currentAnimationType = animationType;
            _currentAnimationState = AnimationState.Play;
            // Stays false until CompleteAnimation or StopAnimation runs.
            _isCompletedAnim = false;
            if (_playCallback != null)
                _playCallback(_currentAnimationType, _data);
        }

        public virtual void StopAnimation()
        {
            _currentAnimationState = AnimationState.Stop;
            // Marking the animation completed here makes any later CompleteAnimation for this run
            // a no-op.
            _isCompletedAnim = true;
            if (_stopCallback != null)
                _stopCallback(_currentAnimationType, _data);
            _currentAnimationType = -1;
        }

        /// <summary>
        /// Lets a caller flush a pending completion callback, for example before starting another
        /// animation.
        /// </summary>
        public void ForceCompletedPrevAnim()
        {
            if (!_isCompletedAnim)
                CompleteAnimation();
        }

        /// <summary>
        /// Passes the caller's event type and data, not the current animation type.
        /// </summary>
        protected void ReportCustomEvent(int typeEvent, object data = null)
        {
            if (_customCallback != null)
                _customCallback(typeEvent, data);
        }

        protected virtual void CompleteAnimation()
        {
            if (_isCompletedAnim)
                return;
            _isCompletedAnim = true;
            if (_completeCallback != null)
                _completeCallback(_currentAnimationType, _data);
        }
    }
}
