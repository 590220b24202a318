/*
 * A boss health bar that uses two sliders. progressCurrent jumps to a new value at once, while
 * progressDiff tweens to it over 0.7 seconds and the percent label follows progressDiff, so the
 * trailing part shows the damage just taken. Values are clamped to 0–1 first. The bar and icon
 * take the color set for the boss's bird color, and the trailing sprite is tinted toward a
 * translucent black.
 */
using System;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using Birds = BubbleBirds5.Model.Game.Birds;
using DG.Tweening;
using UnityEngine;
using Color = UnityEngine.Color;

namespace BubbleBirds5.View.Game
{
    public class BossHealth : MonoBehaviour
    {
        [SerializeField] private UISprite sprBackIconBoss;
        [SerializeField] private UISprite sprProgress;
        [SerializeField] private UISprite sprProgressDiff;
        [SerializeField] private UISlider progressCurrent;
        [SerializeField] private UISlider progressDiff;
        [SerializeField] private UILabel lbProgress;
        [SerializeField] private Transform pointOffset;

        [Header("Color bird")] [SerializeField] private Color clBirdBlue = Color.white;

        [SerializeField] private Color clBirdGreen = Color.white;
        [SerializeField] private Color clBirdOrange = Color.white;
        [SerializeField] private Color clBirdPink = Color.white;
        [SerializeField] private Color clBirdRed = Color.white;
        [SerializeField] private Color clBirdYellow = Color.white;

        [Header("Color eyes")] [SerializeField]
        private Color clBirdBlueEyes = Color.white;

        [SerializeField] private Color clBirdGreenEyes = Color.white;
        [SerializeField] private Color clBirdOrangeEyes = Color.white;
        [SerializeField] private Color clBirdPinkEyes = Color.white;
        [SerializeField] private Color clBirdRedEyes = Color.white;
        [SerializeField] private Color clBirdYellowEyes = Color.white;

        /// <summary>
        /// Translucent black that SetColor blends 35% into the trailing sprite's color.
        /// </summary>
        private Color clDiff = new Color(0, 0, 0, 0.8f);


        public bool IsActiveProgress
        {
            // Calls SetActive only when the state actually differs.
            get { return gameObject.activeSelf; }
            set
            {
                if (gameObject.activeSelf != value)
                {
                    NGUITools.SetActive(gameObject, value);
                }
            }
        }

        /// <summary>
        /// The distance of pointOffset from the bar's origin along y, as a positive number.
        /// </summary>
        public float TopOffest
        {
            get { return Mathf.Abs(pointOffset.localPosition.y); }
        }

        /// <summary>
        /// Colors not listed in the switch leave the current tint unchanged.
        /// </summary>
        public void SetColor(Birds.Color colorBird)
        {
            switch (colorBird)
            {
                case Birds.Color.Blue:
                    SetColor(clBirdBlue, clBirdBlueEyes);
                    break;

                case Birds.Color.Green:
                    SetColor(clBirdGreen, clBirdGreenEyes);
                    break;

                case Birds.Color.Orange:
                    SetColor(clBirdOrange, clBirdOrangeEyes);
                    break;

                case Birds.Color.Pink:
                    SetColor(clBirdPink, clBirdPinkEyes);
                    break;

                case Birds.Color.Red:
                    SetColor(clBirdRed, clBirdRedEyes);
                    break;

                case Birds.Color.Yellow:
                    SetColor(clBirdYellow, clBirdYellowEyes);
                    break;
            }
        }

        public void AnimaProgress(float val, Action onComplete = null)
        {
            val = NormalizeValue(val);
            progressCurrent.value = val;

            // Kills earlier tweens that target gameObject without completing them, so an
            // interrupted tween's onComplete never runs. Only the progress tween carries that
            // target, so an earlier shake keeps running.
            DOTween.Kill(gameObject, false);
            DOTween.To(() => progressDiff.value, x => progressDiff.value = x, val, 0.7f)
                .SetEase(Ease.Linear)
                .SetTarget(gameObject)
                .OnUpdate(() => UpdateValueProgress())
                .OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });

            // Random.Range with ints excludes the upper bound, so each of x and y gets a strength
            // from 15 to 24. The shake uses 17 vibrato, 90 randomness and snapping.
            int animDmgLow = 15;
            int animDmgHight = 25;
            Vector3 offsetValShake = new Vector3(UnityEngine.Random.Range(animDmgLow, animDmgHight), UnityEngine.Random.Range(animDmgLow, animDmgHight), 0);


            DOTween.Shake(() => transform.localPosition, x => transform.localPosition = x, 0.7f, offsetValShake, 17,
                90, true);
        }

        /// <summary>
        /// Sets both sliders and the label at once, with no tween or shake.
        /// </summary>
        public void SetProgress(float val)
        {
            val = NormalizeValue(val);

            progressCurrent.value = val;
            progressDiff.value = val;

            UpdateValueProgress();
        }


        /// <summary>
        /// Clamps to 0–1 and raises values strictly between 0.0001 and 0.01 to 0.01. For example,
        /// 0.004 becomes 0.01 and the label reads "1%", while 0.00005 stays as it is.
        /// </summary>
        private float NormalizeValue(float val)
        {
            if (val > 1f)
            {
                val = 1f;
            }

            if (val < 0f)
            {
                val = 0f;
            }
            if(val > 0.0001f && val < 0.01f)
            {
                val = 0.01f;
            }

            return val;
        }
        private void UpdateValueProgress()
        {
            // "{0:0}" rounds to a whole percent, so a slider value of 0.456 shows "46%".
            lbProgress.text = string.Format("{0:0}%", progressDiff.value*100);
        }

        private void SetColor(Color clBird, Color clEyes)
        {
            sprBackIconBoss.color = clBird;
            sprProgress.color = clBird;
            // With white, the blend gives (0.65, 0.65, 0.65, 0.93).
            sprProgressDiff.color = Color.Lerp(clBird, clDiff, 0.35f);
        }
    }
}
