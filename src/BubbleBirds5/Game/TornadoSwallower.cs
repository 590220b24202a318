/*
 * Animates a bird being pulled into a tornado. SetSwallowBird first sets the container rotation,
 * the bird's starting angle and its color. SwallowBird then runs a one-second DOTween from 0 to 11
 * that moves the bird inward along a spiral while it shrinks and spins, and finally hides it and
 * invokes the stored callback. IsBusy stays true while the tween runs. ForceStop kills any tween
 * targeted at this game object.
 */
using System;
using BubbleBirds5.Model.Game.Birds;
using DG.Tweening;
using UnityEngine;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class TornadoSwallower : MonoBehaviour
    {
        [SerializeField] private GameElementTornado _tornadoScript;
        [SerializeField] private GameObject _swallowedBirdContainer;
        [SerializeField] private GameObject _swallowedBirdObject;
        [SerializeField] private BirdColorSwitch _swallowedBirdSprite;
        private Action _swallowCompleteAction;
        private int _currentHp;
        private float _initAngle;
        public bool IsBusy;

        public void SetSwallowBird(float containerRotation, float birdRotation, BubbleBirds5.Model.Game.Birds.Color birdColor)
        {
            _initAngle = birdRotation;
            _swallowedBirdContainer.transform.localRotation = Quaternion.Euler(0, 0, containerRotation);
            _swallowedBirdSprite.SwithColor(birdColor);
        }

        public void SwallowBird(Action swallowCompleteAction, int currentHp)
        {
            IsBusy = true;
            _currentHp = currentHp;
            _swallowCompleteAction = swallowCompleteAction;
            _swallowedBirdObject.SetActive(true);
            // The tween is targeted at gameObject so that DOTween.Kill in ForceStop can find and
            // stop it.
            DOTween.To(() => 0f, OnSwallowUpdated, 11, 1).OnComplete(OnSwallowCompleted).SetTarget(gameObject);
        }

        private void OnSwallowUpdated(float value)
        {
            // r falls from 11 to 0, so r·(cos r, sin r) traces a spiral that ends at the centre.
            // Scale goes from 1 to 0, and at value 11 the angle is _initAngle − 540, which is one
            // and a half turns.
            float r = 11 - value;
            float x = r * Mathf.Cos(r) * GameConsts.TornadoSwallowCoef;
            float y = r * Mathf.Sin(r) * GameConsts.TornadoSwallowCoef;
            _swallowedBirdObject.transform.localPosition = new Vector2(x, y);
            _swallowedBirdObject.transform.localScale = new Vector2(r/11, r/11);
            _swallowedBirdObject.transform.rotation = Quaternion.Euler(0, 0, _initAngle - 540 * value / 11);
        }

        private void OnSwallowCompleted()
        {
            IsBusy = false;
            _swallowedBirdObject.SetActive(false);
            _swallowCompleteAction?.Invoke();
        }

        public void ForceStop()
        {
            DOTween.Kill(gameObject);
            // The bird is hidden, IsBusy is cleared and the callback runs only when the stored hp
            // is zero. For any other hp, killing the tween leaves them as they are.
            if (_currentHp == 0)
            {
                OnSwallowCompleted();
            }
        }
    }
}
