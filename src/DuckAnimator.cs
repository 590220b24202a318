/*
 * Plays the open animation on the duck skeleton with the anim manager turned off, then calls the
 * callback once the animation's reported duration has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.SpineAnim;
using Spine.Unity;
using UnityEngine;

    public class DuckAnimator : MonoBehaviour 
    {
        [SerializeField] SkeletonAnimation _spineAnim;
        [SerializeField] SpineAnimManager _animManager;
        [SerializeField] string keyAnimOpen = "Open";
        private float _durationAnim;

        //-----------------------------------------------------------------------------------------------
        public void PlayAnimOpen(Action callback)
        {

            // The anim manager is turned off so it cannot replace the open animation, and nothing
            // here turns it back on.
            _animManager.enabled = false;
            _spineAnim.PlayAnim(keyAnimOpen, out _durationAnim);

            StartCoroutine(WaitEndOpenAnim(callback, _durationAnim)); 
        }

        private IEnumerator WaitEndOpenAnim(Action callback, float timer)
        {
            // The callback is lost if this object is deactivated or destroyed before the wait
            // ends, because the coroutine stops with it.
            yield return new WaitForSeconds(timer);
            if (callback != null)
                callback(); 
        }
    }
