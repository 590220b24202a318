/*
 * Animates a transform between a shown pose and a hidden pose with DOTween. Position and rotation
 * are tweened together over the same duration and ease.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace BubbleBirds5.View.Animation
{
    public class TransformAnimationViewComponent : AnimationViewCompanentBase
    {
        [SerializeField]
        private Quaternion _showedRotation = Quaternion.identity;
        
        [SerializeField]
        private Quaternion _hidedRotation = Quaternion.identity;
        
        [SerializeField]
        private Vector3 _showedPosition = Vector3.zero;

        [SerializeField]
        private Vector3 _hidedPosition = Vector3.zero;

        [SerializeField]
        private bool _isLocal = true;

        [SerializeField]
        private Ease _ease = Ease.Linear;

        [SerializeField]
        private float _duration = 0.5f;

        protected override void ShowAnimate(Action<object> callback, object tagObj)
        {
            base.ShowAnimate(callback, tagObj);
            // Position is tweened in local space when _isLocal is set, otherwise in world space. The
            // completion callback is attached to the move tween only.
            (_isLocal ? CachedTransform.DOLocalMove(_showedPosition, _duration) : CachedTransform.DOMove(_showedPosition, _duration)).SetEase(_ease).OnComplete(EndShowAnimate);
            CachedTransform.DORotateQuaternion(_showedRotation, _duration).SetEase(_ease);
        }
        /// <summary>
        /// Moves and rotates to the hidden pose; completion is reported through EndHideAnimate when
        /// the move tween finishes.
        /// </summary>
        protected override void HideAnimate(Action<object> callback, object tagObj)
        {
            base.ShowAnimate(callback, tagObj);
            (_isLocal ? CachedTransform.DOLocalMove(_hidedPosition, _duration) : CachedTransform.DOMove(_hidedPosition, _duration)).SetEase(_ease).OnComplete(EndHideAnimate);
            // Runs in parallel with the move tween and has no completion callback of its own.
            CachedTransform.DORotateQuaternion(_hidedRotation, _duration).SetEase(_ease);
        }
    }
}
