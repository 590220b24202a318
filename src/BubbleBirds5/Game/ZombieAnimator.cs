/*
 * Plays a bird or an animal being eaten. Smoke fades and grows, four feathers fly apart while they
 * spin and fade, and a skull rises with a sideways wobble while it fades. InitZombieAnimator
 * randomizes the wobble and the feather spread, and scullCoef is zero until it runs. Both play
 * methods drive EatBirdUpdate with a 0→1 tween targeted at gameObject. The bird version lasts one
 * second and deactivates the object at the end. The animal version lasts AnimalAnimationTime, adds
 * a shake and a zoom, scales by animal size and leaves the object active.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using Color = UnityEngine.Color;

namespace BubbleBirds5.Game
{
    public class ZombieAnimator : MonoBehaviour
    {
        [SerializeField] private tk2dSprite _smokeSprite;
        
        [SerializeField] private GameObject[] _feathersObject;
        [SerializeField] private tk2dSprite[] _feathersSprite;
        [SerializeField] private GameObject _scullObject;
        [SerializeField] private tk2dSprite _scullSprite;
        [SerializeField] private GameObject _zombieObject;
        private Color _birdColor;
        private float scullCoef;
        private float featherCoef_0 = 2.4f;
        private float featherCoef_1 = 1.0f;
        private float featherCoef_2 = 1.5f;
        private float featherCoef_3 = 2.0f;


        private Action _animationCallback;
        private float _localScale;
        private float[] smokeCoef;
        private const float AnimalAnimationTime = 1.8f;

        public void InitZombieAnimator()
        {
            System.Random rand = new System.Random();
            // The magnitude is 0.50–0.59, and a coin flip decides whether the wobble starts left
            // or right.
            scullCoef = 0.5f + rand.Next(10) / 100f;
            if (rand.Next(2) == 0)
            {
                scullCoef *= -1f;
            }

            // Feather spreads fall in these ranges: 2.2–2.5, 0.8–1.1, 1.3–1.6 and 1.8–2.1, in
            // steps of 0.1.
            featherCoef_0 = 2.2f + rand.Next(4) / 10f;
            featherCoef_1 = 0.8f + rand.Next(4) / 10f;
            featherCoef_2 = 1.3f + rand.Next(4) / 10f;
            featherCoef_3 = AnimalAnimationTime + rand.Next(4) /10f;
            smokeCoef = new float[4];
            for (int i = 0; i < 4; i++)
            {
                // Each entry is 0.1, 0.2 or 0.3.
                smokeCoef[i] = (1+rand.Next(3))/10f;
            }
        }

        public void PlayEatAnimation(Action callback, Vector3 point, Color birdColor)
        {
            _animationCallback = callback;
            gameObject.transform.localPosition = point;
            gameObject.SetActive(true);
            _birdColor = birdColor;
            // In the bird case the zombie sprite is hidden and _localScale is 1, so feather and
            // skull offsets are not enlarged.
            _zombieObject.SetActive(false);
            _localScale = 1;
           DOTween.To(() => 0f, EatBirdUpdate, 1, 1).OnComplete(AnimationComplete).SetTarget(gameObject);
        }

        private void ShakeAnimation()
        {
            // With fadeOut true and InExpo easing, the 15-unit shake builds up mostly toward the
            // end of the 1.8 s.
            transform.DOShakePosition(AnimalAnimationTime, 15, 50, 90, false, true).SetEase(Ease.InExpo);
        }

        private void ZoomAnimation(float scaleCoefficient)
        {
            var t = transform;
            // Only x and y are zoomed; z keeps its current scale.
            t.DOScale(new Vector3(scaleCoefficient, scaleCoefficient, t.localScale.z), AnimalAnimationTime).SetEase(Ease.InExpo);
        }

        private void EatBirdUpdate(float value)
        {
            // The smoke and feathers finish in the first half of the tween. For example, value
            // 0.25 gives alpha 0.5, smoke scale 1.0 and feather 0 rotated −180°. From value 0.5
            // onward alpha is 0, the smoke is at scale 1.5 and the feathers sit at full offset.
            float alpha = 1 - value * 2;
            if (alpha < 0) alpha = 0;
            if (alpha >= 0)
            {
                _smokeSprite.color = new Color(1, 1, 1, alpha);
                _smokeSprite.scale = Vector3.one * (1.5f-alpha);
                _feathersSprite[0].color = new Color(_birdColor.r, _birdColor.g, _birdColor.b, alpha);
                _feathersSprite[1].color = new Color(_birdColor.r, _birdColor.g, _birdColor.b, alpha);
                _feathersSprite[2].color = new Color(_birdColor.r, _birdColor.g, _birdColor.b, alpha);
                _feathersSprite[3].color = new Color(_birdColor.r, _birdColor.g, _birdColor.b, alpha);
                _feathersObject[0].transform.localRotation = Quaternion.Euler(0, 0, -360 * alpha);
                _feathersObject[1].transform.localRotation = Quaternion.Euler(0, 0, 250 * alpha);
                _feathersObject[2].transform.localRotation = Quaternion.Euler(0, 0, -310 * alpha);
                _feathersObject[3].transform.localRotation = Quaternion.Euler(0, 0, 400 * alpha);

                // Each feather offset grows with (1 − alpha) from 0 to its coefficient times
                // ZombieScullDy. The left and right feathers mirror each other in x.
                _feathersObject[0].transform.localPosition = new Vector3(-featherCoef_0 * GameConsts.ZombieScullDy * (1-alpha) ,
                    -featherCoef_1 * GameConsts.ZombieScullDy * (1-alpha), -5) * _localScale;
                _feathersObject[1].transform.localPosition = new Vector3(featherCoef_0  * GameConsts.ZombieScullDy * (1-alpha),
                    -featherCoef_1 * GameConsts.ZombieScullDy * (1-alpha), 0) * _localScale;
                _feathersObject[2].transform.localPosition = new Vector3(-featherCoef_2 * GameConsts.ZombieScullDy * (1-alpha),
                    -featherCoef_3 * GameConsts.ZombieScullDy * (1-alpha), -5);
                _feathersObject[3].transform.localPosition = new Vector3(featherCoef_2 * GameConsts.ZombieScullDy * (1-alpha),
                    -featherCoef_3 * GameConsts.ZombieScullDy * (1-alpha), -5) * _localScale;

            }

            // The skull fades linearly over the whole tween, not just the first half.
            _scullSprite.color = new Color(_birdColor.r, _birdColor.g, _birdColor.b, 1-value);
            // The skull rises linearly to ZombieScullDy. Its sideways wobble makes one full sine
            // period with an amplitude of scullCoef·ZombieScullDy/4, so it ends back at x = 0.
            _scullObject.transform.localPosition = new Vector3(scullCoef * Mathf.Sin(2 * Mathf.PI * value) * GameConsts.ZombieScullDy / 4, GameConsts.ZombieScullDy * value, -5) * _localScale;
        }

        public void PlayEatAnimalAnimation(Action callback, Vector3 point, int animalSize)
        {
            _animationCallback = callback;
            // Only size-1 animals are shifted down by AnimationDy. _localScale is 1 + 0.5·size, so
            // size 2 gives 2 here and a zoom target of 4.
            gameObject.transform.localPosition = point - (animalSize != 1 ? Vector3.zero : new Vector3(0, ZombieConsts.AnimationDy, 0));
            _localScale = 1 + 0.5f * animalSize;
            gameObject.transform.localScale = Vector3.one * _localScale;
            gameObject.SetActive(true);
            _zombieObject.SetActive(true);
            _birdColor = GameConsts.AnimalColor;
            // z is forced to −25 after positioning.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -25f);
            ShakeAnimation();
            ZoomAnimation(_localScale*2);
            // The duration matches the shake and zoom so that all three end together.
            DOTween.To(() => 0f, EatBirdUpdate, 1, AnimalAnimationTime).OnComplete(AnimalAnimationComplete).SetTarget(gameObject);
        }

        private void AnimalAnimationComplete()
        {
            // Unlike AnimationComplete, this leaves the object active and its zoomed scale in
            // place.
            _animationCallback?.Invoke();
        }

        private void AnimationComplete()
        {
            gameObject.SetActive(false);
            _animationCallback?.Invoke();
        }
    }
    
    public class ZombieConsts
    {
        public static readonly int AnimationDy = 59;
    }
}
