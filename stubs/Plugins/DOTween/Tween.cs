// Stand-in for DOTween's Tween base class: delay, loops, ease and callbacks, advanced by the tween manager each frame.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object id;

        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isSequenced;
        internal bool isComplete;

        /// <summary>
        /// Time consumed so far, delay included; a sequence advances its children by this.
        /// </summary>
        internal float fullPosition;

        private bool _startupDone;
        private float _elapsedDelay;
        private float _position;
        private int _completedLoops;

        /// <summary>
        /// Delay plus all loops; an endless tween counts one loop.
        /// </summary>
        internal float FullDuration
        {
            get { return delay + duration * (loops < 0 ? 1 : loops); }
        }

        /// <summary>
        /// Reads start values; runs once, when the delay has passed.
        /// </summary>
        internal virtual void Startup()
        {
        }

        /// <summary>
        /// Puts the tween at loopPosition seconds into loop number loopIndex.
        /// </summary>
        internal abstract void Goto(int loopIndex, float loopPosition);

        internal void Update(float deltaTime)
        {
            if (!active || !isPlaying || isComplete)
            {
                return;
            }

            if (IsTargetDestroyed())
            {
                Kill();
                return;
            }

            fullPosition += deltaTime;
            float dt = deltaTime;
            if (_elapsedDelay < delay)
            {
                _elapsedDelay += dt;
                if (_elapsedDelay < delay)
                {
                    return;
                }

                dt = _elapsedDelay - delay;
                _elapsedDelay = delay;
            }

            if (!DoStartup())
            {
                return;
            }

            _position += dt;
            bool finished = false;
            if (duration <= 0f)
            {
                _completedLoops = loops < 0 ? 1 : loops;
                finished = true;
            }
            else
            {
                while (_position >= duration)
                {
                    _completedLoops++;
                    if (loops >= 0 && _completedLoops >= loops)
                    {
                        finished = true;
                        break;
                    }

                    _position -= duration;
                }
            }

            if (finished)
            {
                End(_completedLoops - 1);
            }
            else if (SafeGoto(_completedLoops, _position))
            {
                Call(onUpdate);
            }
        }

        /// <summary>
        /// Jumps to the end and fires OnComplete, as DOTween's Complete and Kill(true) do.
        /// </summary>
        internal void Complete()
        {
            if (!active || isComplete)
            {
                return;
            }

            _elapsedDelay = delay;
            if (DoStartup())
            {
                End(loops < 0 ? _completedLoops : loops - 1);
            }
        }

        internal virtual void Kill()
        {
            active = false;
            isPlaying = false;
        }

        private void End(int lastLoop)
        {
            if (!SafeGoto(lastLoop, duration))
            {
                return;
            }

            Call(onUpdate);
            isComplete = true;
            isPlaying = false;
            Call(onComplete);
            if (!isSequenced)
            {
                Kill();
            }
        }

        private bool DoStartup()
        {
            if (_startupDone)
            {
                return true;
            }

            _startupDone = true;
            try
            {
                Startup();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween was killed after an error at its start: " + e);
                Kill();
                return false;
            }
        }

        /// <summary>
        /// Safe mode, as DOTween.Init(useSafeMode: true): an error while setting a value kills the tween.
        /// </summary>
        private bool SafeGoto(int loopIndex, float loopPosition)
        {
            try
            {
                Goto(loopIndex, loopPosition);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween was killed after an error while updating: " + e);
                Kill();
                return false;
            }
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }

            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e);
            }
        }

        private bool IsTargetDestroyed()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return !ReferenceEquals(unityTarget, null) && unityTarget == null;
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>
        /// Sets the value for eased progress t (0 at the start, 1 at the end).
        /// </summary>
        internal abstract void Apply(float t);

        internal override void Goto(int loopIndex, float loopPosition)
        {
            if (duration <= 0f)
            {
                Apply(loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? 0f : 1f);
                return;
            }

            // A yoyo loop runs backwards on odd loops; Incremental is run as Restart.
            float position = loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? duration - loopPosition : loopPosition;
            Apply(EaseCurves.Evaluate(easeType, position / duration));
        }
    }
}
