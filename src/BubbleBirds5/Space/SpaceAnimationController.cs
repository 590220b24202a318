/*
 * Drives the background decoration of the space screen. Once started, a coroutine wakes every
 * second and randomly launches a UFO flight, a comet arc or a star pop, each only while that
 * object is idle. UFO and comet motion is computed each frame from DOTween values running from 0
 * to 1, while star pops are handed to AnimatedStarController. Spawn heights are offset by the
 * animation container's current world y, and the container is moved back to the origin only when
 * nothing is animating.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

namespace BubbleBirds5.Space
{
    using Random = System.Random;

    public class SpaceAnimationController : MonoBehaviour
    {
        [SerializeField] private GameObject _ufoObject;
        [SerializeField] private GameObject _cometObject;
        [SerializeField] private AnimatedStarController[] _starControllers;
        [SerializeField] private GameObject _animationContainer;

        /// <summary>
        /// System.Random through the alias above; Next(n) returns a value from 0 to n-1.
        /// </summary>
        private readonly Random _rnd = new Random();
        private bool _animationEnabled;

        private bool _ufoStarted;
        private int _ufoYDirection;
        private Vector3 _ufoInitPoint;
        private int _ufoTimeCounter;

        private Vector3 _cometInitPoint;
        private Vector3 _cometFinPoint;
        private Vector3 _cometControlPoint;
        private bool _cometStarted;
        private int _cometTimeCounter;

        private int _starId;
        private int _starTimeCounter;

        /// <summary>
        /// Extra distance beyond each side of the screen where flights start and end: 1200 / 4 =
        /// 300 with the current width.
        /// </summary>
        private float _borderDx;

        public void InitAnimationController()
        {
            _animationEnabled = true;
            _borderDx = SpacePlanetConsts.TargetScreenW / 4;
            // Each call starts another loop coroutine. Once _animationEnabled is false, the loop
            // exits at the end of its current pass, and only this method starts it again.
            StartCoroutine(StartAnimationLoop());
        }

        public void EnableAnimation(bool animationEnable)
        {
            _animationEnabled = animationEnable;
        }

        private IEnumerator StartAnimationLoop()
        {
            while (_animationEnabled)
            {
                yield return new WaitForSeconds(1f);
                if (!_ufoStarted)
                {
                    _ufoTimeCounter++;
                    // Next(100) <= 30 accepts 0 through 30, a 31% chance on each tick once the UFO
                    // has been idle for at least 5 ticks.
                    if (_ufoTimeCounter >= 5 && _rnd.Next(100) <= 30)
                    {
                        StartUfoAnimation();
                        _ufoTimeCounter = 0;
                    }
                }

                if (!_cometStarted)
                {
                    _cometTimeCounter++;
                    // Same scheme for the comet: at least 4 idle ticks, then values 0 through 20
                    // pass, a 21% chance.
                    if (_cometTimeCounter >= 4 && _rnd.Next(100) <= 20)
                    {
                        StartCometAnimation();
                        _cometTimeCounter = 0;
                    }
                }

                if (GetFreeStarId() != -1)
                {
                    _starTimeCounter++;
                    // The counter is at least 1 right after the increment, so this is simply a 31%
                    // chance on every tick while a star is free.
                    if (_starTimeCounter >= 1 && _rnd.Next(100) <= 30)
                    {
                        StartStarAnimation();
                        _starTimeCounter = 0;
                    }
                }
            }
        }

        private void StartUfoAnimation()
        {
            _ufoStarted = true;
            float tmp = (SpacePlanetConsts.TargetScreenH / 2 - _rnd.Next(SpacePlanetConsts.TargetScreenH));
            tmp *= 0.7f;
            int dir = _rnd.Next(2);
            // A sign of ±1 that chooses whether the UFO's path tilts up or down.
            _ufoYDirection = 1 - 2 * _rnd.Next(2);
            // dir picks the side: 0 starts at x = +900 and 1 at x = -900 with the current numbers
            // (600 + 300). The height is 960 minus a value from 0 to 1919, scaled by 0.7, which
            // gives about -671 to 672 before the container offset is subtracted.
            _ufoInitPoint = new Vector3(
                (1 - 2 * dir) * (SpacePlanetConsts.TargetScreenW / 2f + _borderDx),
                (SpacePlanetConsts.TargetScreenH / 2 - _rnd.Next(SpacePlanetConsts.TargetScreenH)) * 0.7f - _animationContainer.transform.position.y,
                0f
            );
            // The x scale mirrors the sprite to match the flight direction, and the update reuses
            // it as the direction sign.
            _ufoObject.transform.localScale = new Vector3(1 - 2 * dir, 1f, 1f);
            _ufoObject.transform.position = _ufoInitPoint;
            _ufoObject.SetActive(true);
            DOTween
                .To(() => 0f, UfoAnimationUpdate, 1, 4)
                .OnComplete(UfoAnimationComplete)
                .SetTarget(gameObject);
        }

        private void UfoAnimationUpdate(float value)
        {
            // x moves linearly from scale × 900 to scale × -900. With scale 1 and value 0.5, x is
            // 900 - 0.5 × 1800 = 0.
            float tmpX = _ufoObject.transform.localScale.x * (SpacePlanetConsts.TargetScreenW / 2f + _borderDx - value * (SpacePlanetConsts.TargetScreenW + _borderDx * 2));
            {
                // y follows a sine wave with amplitude 100 and a period of about 628 units in x
                // (2π / 0.01), plus a slope of 0.2 whose sign is _ufoYDirection, around the start
                // height. At x = 0 it equals the start height.
                float tmpY = (Mathf.Sin(tmpX * SpacePlanetConsts.CoefX) * SpacePlanetConsts.CoefSin) + _ufoYDirection * SpacePlanetConsts.CoefAddX * tmpX + _ufoInitPoint.y;
                _ufoObject.transform.localPosition = new Vector3(tmpX, tmpY, 0);
            }
        }

        private void UfoAnimationComplete()
        {
            _ufoObject.SetActive(false);
            _ufoStarted = false;
            TryResetAnimContainer();
        }

        private void StartCometAnimation()
        {
            _cometStarted = true;
            int dir = _rnd.Next(2);
            _cometInitPoint = new Vector3(
                (1 - 2 * dir) * (SpacePlanetConsts.TargetScreenW / 2f + _borderDx),
                (SpacePlanetConsts.TargetScreenH / 2 - _rnd.Next(SpacePlanetConsts.TargetScreenH)) * 0.7f - _animationContainer.transform.position.y,
                0f
            );
            // With dir 0 the comet starts at x = 900 and ends at -(900 + 300) = -1200, bending
            // through a control point at x = -900. Both the end point and the control point lie
            // 1920 × 0.4 = 768 below the start.
            _cometFinPoint = new Vector3(
                (_cometInitPoint.x + (1 - 2 * dir) * _borderDx) * -1,
                _cometInitPoint.y - SpacePlanetConsts.TargetScreenH * 0.4f,
                0f
            );
            _cometControlPoint = new Vector3(
                -1 * _cometInitPoint.x,
                _cometInitPoint.y - SpacePlanetConsts.TargetScreenH * 0.4f,
                0f
            );

            _cometObject.transform.localScale = new Vector3(1 - 2 * dir, 1f, 1f);
            _cometObject.transform.position = _cometInitPoint;
            // The rotation is reset so a new arc does not begin at the angle left by the previous
            // comet.
            _cometObject.transform.rotation = Quaternion.Euler(0, 0, 0);
            _cometObject.SetActive(true);

            DOTween
                .To(() => 0f, CometAnimationUpdate, 1, 2)
                .OnComplete(CometAnimationComplete)
                .SetTarget(gameObject);
        }

        /// <summary>
        /// Quadratic Bézier: (1-t)²·start + 2(1-t)t·control + t²·end, where tt holds (1-t)². At t =
        /// 0.5 the weights are 0.25, 0.5 and 0.25.
        /// </summary>
        Vector3 CalculateBezierPoint(float t, Vector3 startPosition, Vector3 endPosition, Vector3 controlPoint)
        {
            var u = 1 - t;
            var tt = u * u;

            var p = tt * startPosition;
            p += 2 * u * t * controlPoint;
            p += t * t * endPosition;

            return p;
        }

        private void CometAnimationUpdate(float value)
        {
            _cometObject.transform.localPosition = CalculateBezierPoint(value, _cometInitPoint, _cometFinPoint, _cometControlPoint);
            // Tilts from -15° at the start to +20° at the end, mirrored through the x scale for
            // the other direction.
            _cometObject.transform.rotation = Quaternion.Euler(0, 0, (value * 35 - 15) * _cometObject.transform.localScale.x);
        }

        private void CometAnimationComplete()
        {
            _cometObject.SetActive(false);
            _cometStarted = false;
            TryResetAnimContainer();
        }

        private int GetFreeStarId()
        {
            // Only the first four entries are checked, so _starControllers needs at least four.
            // Returns the lowest idle index, or -1 if all four are busy.
            for (int i = 0; i < 4; i++)
            {
                if (!_starControllers[i].IsBusy)
                {
                    return i;
                }
            } 
            return -1;
        }

        private bool CheckStarAnimated()
        {
            for (int i = 0; i < 4; i++)
            {
                if (_starControllers[i].IsBusy)
                {
                    return true;
                }
            }
            return false;
        }

        private void StartStarAnimation()
        {
            int id = GetFreeStarId();
            // Next(1200 - 970) gives 0 to 229, which integer division halves to 0 to 114. |x|
            // therefore lies between 486 and 600, just beyond half the 970-wide planet (485). The
            // second Next(2) picks the left or right side.
            float xPosition = (SpacePlanetConsts.TargetScreenW / 2 - _rnd.Next(SpacePlanetConsts.TargetScreenW - SpacePlanetConsts.InitPlanetW) / 2) * (1 - 2 * _rnd.Next(2));
            // Any height across the 1920-unit screen, from -960 to 959, minus the container's
            // world y.
            float yPosition = (_rnd.Next(SpacePlanetConsts.TargetScreenH)) - SpacePlanetConsts.TargetScreenH / 2 - _animationContainer.transform.position.y;
            // Each star's completion may reset the container if everything else is idle as well.
            _starControllers[id].StartStarAnimation(xPosition, yPosition, TryResetAnimContainer);
        }

        private void TryResetAnimContainer()
        {
            // The container is moved only when no UFO, comet or star is running, so it never
            // shifts during an animation.
            if (!_ufoStarted && !_cometStarted && !CheckStarAnimated())
            {
                _animationContainer.transform.position = Vector3.zero;
            }
        }
    }
}
