/*
 * Drives the map eagle's animations and its movement between two map points. OnInit must run
 * first: it hooks the tap trigger to PlayAnimationTap, turns off both looping animation managers
 * and subscribes to Spine events. One-shot Spine clips play on track 0, and a single coroutine
 * waits for the clip's length before calling back; a tap returns to idle this way. The jump clip's
 * Spine event starts the portal particle effect.
 */
using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;
using DG.Tweening.Plugins.Options;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BubbleBirds5.Controller.Map
{
    public class EagleAnimManager : MonoBehaviour
    {
        private const string KEY_ANIM_LANDING = "Landing";
        private const string KEY_ANIM_TAP = "Tap_reaction";
        private const string KEY_ANIM_JUMP_TO_PORTAL = "Jump_into_the_portal";

        [SerializeField] private UIEventTrigger _eventTrigger;
        [SerializeField] private SkeletonAnimation _animEagle;
        [SerializeField] private SpineAnim.SpineAnimManager _animFlying;
        [SerializeField] private SpineAnim.SpineAnimManager _animIdle;
        [SerializeField] private UnityEngine.Animation _cameraPointAnim;
        [SerializeField] private Transform _centredCameraPoint;
        [SerializeField] private ParticleSystem _fxJumpPortal;

        [SpineEvent] [SerializeField] private string _playFxJumpEvent = "jump";


        [SerializeField] private float _flyingTime = 3f;


        #region public members
        public Transform CentredCameraPoint
        {
            // Falls back to the eagle's own transform when no centring point is assigned.
            get
            {
                return _centredCameraPoint != null
                    ? _centredCameraPoint
                    : transform;
            }
        }


        public void OnInit()
        {
            // The trigger is activated through NGUITools and then deactivated straight away. It
            // stays hidden until PlayAnimationIdle shows it.
            NGUITools.SetActive(_eventTrigger.gameObject, true);
            _eventTrigger.onClick.Add(new EventDelegate(PlayAnimationTap));
            _eventTrigger.gameObject.SetActive(false);

            _animFlying.enabled = false;
            _animIdle.enabled = false;

            _animEagle.AnimationState.Event += SpineHandleEvent;
        }


        public void PlayAnimationFlying()
        {
            _animFlying.enabled = true;
            _animIdle.enabled = false;

            if (_cameraPointAnim != null)
            {
                _cameraPointAnim.Play();
            }
        }


        public void PlayAnimationLanding(Action onEnd)
        {
            var duration = 0f;
            PlayAnim(_animEagle, KEY_ANIM_LANDING, out duration);

            // Only one timed callback can be pending. A landing cancels the pending return to idle
            // after a tap, and the reverse also holds.
            StopAllCoroutines();
            StartCoroutine(WaitCorotine(duration, onEnd));
        }


        public void PlayAnimationIdle()
        {
            _eventTrigger.gameObject.SetActive(true);
            _animFlying.enabled = false;
            _animIdle.enabled = true;
        }


        public void MoveEagle(Transform fromPoint, Transform toPoint, Action onUpdatePosition, Action onComplete)
        {
            PlayAnimationFlying();

            // The eagle jumps to the start point before the tween begins. The flight then lasts
            // _flyingTime seconds, 3 by default, whatever the distance.
            transform.localPosition = fromPoint.localPosition;

            DOTween.To(() => (Vector3Wrapper)transform.localPosition, x => transform.localPosition = x, toPoint.localPosition, _flyingTime)
                .OnUpdate(() =>
                {
                    if (onUpdatePosition != null)
                    {
                        onUpdatePosition();
                    }
                })
                .OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
        }

        public void PlayAnimJumpToPortal(ref float duration)
        {
            _animIdle.enabled = false;
            _animFlying.enabled = false;

            NGUITools.SetActive(_eventTrigger.gameObject, false);
            // duration is overwritten with the clip's length, or with 0 if the clip is missing.
            PlayAnim(_animEagle, KEY_ANIM_JUMP_TO_PORTAL, out duration);
        }
        #endregion


        #region private members
        private void PlayAnimationTap()
        {
            // The trigger is hidden until the tap clip has finished and PlayAnimationIdle shows it
            // again, so repeated taps cannot restart the clip.
            _eventTrigger.gameObject.SetActive(false);
            _animIdle.enabled = false;

            var duration = 0f;
            PlayAnim(_animEagle, KEY_ANIM_TAP, out duration);

            StopAllCoroutines();
            StartCoroutine(WaitCorotine(duration, PlayAnimationIdle));
        }


        private void PlayAnim(SkeletonAnimation _spineAnimation, string anim,
            out float duration)
        {
            // A missing skeleton or clip gives duration 0, so the waiting coroutine calls back
            // almost at once.
            duration = 0f;

            if (_spineAnimation == null)
            {
                return;
            }

            var spineAnim = _spineAnimation.skeleton.Data.FindAnimation(anim);
            if (spineAnim != null)
            {
                duration = spineAnim.Duration;
                // The clip replaces whatever is playing on track 0 and does not loop.
                _spineAnimation.state.SetAnimation(0, anim, false);
            }
        }


        private IEnumerator WaitCorotine(float duration, Action onComplete)
        {
            yield return new WaitForSeconds(duration);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void SpineHandleEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // The particle effect plays only for the Spine event whose name matches
            // _playFxJumpEvent.
            if (e.Data.Name == _playFxJumpEvent && _fxJumpPortal != null)
            {
                _fxJumpPortal.Play(true);
            }
        }
        #endregion
    }
}
