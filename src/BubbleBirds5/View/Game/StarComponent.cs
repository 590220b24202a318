/*
 * Holds one result star. ActiveStar stores a callback and fires the animator's Show trigger, and
 * OnDropToSlot later runs that callback; ResultView passes its window shake as the callback.
 * HideStar turns off the star object, while HideParticles only sets a flag.
 */
using System;
using BubbleBirds5.Controller;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
    public class StarComponent : MonoBehaviour
    {
        [SerializeField]
        private Animator _anim;
        [SerializeField]
        private GameObject _star;


        [SerializeField]
        private ParticleSystem _getStarParticleSystemPrefab;

        [SerializeField]
        private int _stars;

        private Action _onDropToSlot;

        public int Stars
        {
            get { return _stars; }
        }

        private bool _hideParticles = false;

        private void Awake()
        {
            _hideParticles = false;
        }

        /// <summary>
        /// A later call replaces any callback stored by an earlier one.
        /// </summary>
        public void ActiveStar(Action onDropToSlot = null)
        {
            _onDropToSlot = onDropToSlot;
            _anim.SetTrigger("Show");
        }

        public void HideParticles()
        {
            _hideParticles = true;
        }

        public void HideStar()
        {
            NGUITools.SetActive(_star, false);
        }


        private void OnDropToSlot()
        {
            if (_onDropToSlot != null)
            {
                _onDropToSlot();
            }
        }

        private void OnAnimationCompleted()
        {
        }
    }
}
