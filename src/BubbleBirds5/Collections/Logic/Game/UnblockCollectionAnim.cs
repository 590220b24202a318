/*
 * Plays an arc flight of an icon from a fixed start point to a chosen star. A DOTween tween moves
 * a progress value from 0 to 1 over _duration with quadratic ease-in. Each update moves the icon:
 * X follows progress directly, and Y follows a designer curve. When the flight ends, the icon
 * hides, the star is set to unblock, an optional effect plays, and the callback runs after
 * _endDelay. The target star is kept in a field, so a new PlayAnim call retargets any flight still
 * running.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

namespace BubbleBirds5.Collections.Logic.Game
{
    public class UnblockCollectionAnim : MonoBehaviour
    {
        [SerializeField]
        private Transform _pointStartFlyAds;
        [SerializeField]
        private Transform _animFlyObj;
        [SerializeField]
        private Transform _iconFlyObj;
        [SerializeField]
        private ParticleSystem _endFlyFX;
        [SerializeField]
        private AnimationCurve _flyCurve;
        [SerializeField]
        private float _duration = 1.5f;
        [SerializeField]
        private float _endDelay = 0.2f;

        private float _percentCompleteFly = 0f;
        private StarView _star;

        /// <summary>
        /// The flying icon is hidden until a flight starts.
        /// </summary>
        private void Start()
        {
            NGUITools.SetActive(_iconFlyObj.gameObject, false);
        }

        public void PlayAnim(StarView star, Action onComplete)
        {
            _star = star;
            _percentCompleteFly = 0;
            // The icon is placed at the start point before it is shown, so it does not appear at
            // its old position for a frame.
            OnUpdatePosition();
            NGUITools.SetActive(_iconFlyObj.gameObject, true);
            DOTween.To(() => _percentCompleteFly, x => _percentCompleteFly = x, 1, _duration).SetEase(Ease.InQuad).SetTarget(this).OnUpdate(OnUpdatePosition).OnComplete(() => {
                PostAnim(onComplete);
            });
        }

        private void PostAnim(Action onComplete)
        {
            NGUITools.SetActive(_iconFlyObj.gameObject, false);
            _star.SetLockState(StarView.StarState.unblock);

            if (_endFlyFX != null)
            {
                _endFlyFX.Play(true);
            }              
            StartCoroutine(PostAnimDelay(onComplete));            
        }

        private IEnumerator PostAnimDelay(Action onComplete)
        {            
            yield return new WaitForSeconds(_endDelay);
            if (onComplete != null)
                onComplete.Invoke();
        }

        /// <summary>
        /// Mathf.Lerp clamps its factor to 0..1, so curve values outside that range cannot
        /// overshoot vertically. Example: start (0,0), star (10,4), progress 0.5 and curve 0.25
        /// give position (5,1). Z is always 0.
        /// </summary>
        private void OnUpdatePosition()
        {         
            var pointX = Mathf.Lerp(_pointStartFlyAds.position.x, _star.transform.position.x, _percentCompleteFly);
            var curveRes = _flyCurve.Evaluate(_percentCompleteFly);
            var pointY = Mathf.Lerp(_pointStartFlyAds.position.y, _star.transform.position.y, curveRes);

            _animFlyObj.position = new Vector3(pointX, pointY);            
        }
    }
}
