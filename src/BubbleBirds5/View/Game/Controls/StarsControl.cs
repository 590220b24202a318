/*
 * Drives a score progress bar with star markers along it. SetStarPercent records each star's
 * threshold and moves its marker to the matching spot on the bar. Assigning CurrentProgress then
 * moves the bar and switches every star on or off against its threshold. Stars are addressed by
 * 1-based number, which maps to _stars[star - 1].
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Game.Controls
{
    public class StarsControl : MonoBehaviour
    {
        [SerializeField] private UISprite _foregroundProgressBarSprite;
        [SerializeField] private UIProgressBar _scoresProgressBar;
        [SerializeField] private StarViewItem[] _stars;

        /// <summary>
        /// Holds the threshold for each 1-based star number. It is created on the first
        /// SetStarPercent call, and a repeated number overwrites its earlier value.
        /// </summary>
        private Dictionary<int,float> _starsPercent;

        private float _currentProgress;

        public float CurrentProgress
        {
            get
            {
                return _currentProgress;
            }

            set
            {
                _currentProgress = value;
                _scoresProgressBar.value = _currentProgress;
                CheckStars();
                // At 0.999 or above the bar counts as full and its right end is drawn; below that
                // the right end is invisible.
                if (_currentProgress >= 0.999f)
                {
                    _foregroundProgressBarSprite.rightType = UIBasicSprite.AdvancedType.Sliced;
                }
                else
                {
                    _foregroundProgressBarSprite.rightType = UIBasicSprite.AdvancedType.Invisible;
                }
            }
        }

        private void OnEnable()
        {
            NGUITools.MarkParentAsChanged(_scoresProgressBar.gameObject);
        }

        private void CheckStars()
        {
            int length = _stars.Length;
            for (int i = 0; i < length; i++)
            {
                // The comparison is strict: progress exactly equal to a threshold leaves that star
                // off.
                if (CurrentProgress > _stars[i].TargetPercent)
                {
                    _stars[i].Active = true;
                }
                else
                {
                    _stars[i].Active = false;
                }
            }
        }

        public void SetStarPercent(int star, float percent)
        {
            if (_starsPercent == null)
            {
                _starsPercent = new Dictionary<int, float>();
            }
            if (_starsPercent.ContainsKey(star))
            {
                _starsPercent[star] = percent;
            }
            else
            {
                _starsPercent.Add(star, percent);
            }
            // star must lie between 1 and _stars.Length, or the array index throws.
            _stars[star - 1].TargetStars = star;
            _stars[star - 1].TargetPercent = percent;
            ApplyStarPercent(star);
        }

        private void ApplyStarPercent(int stars)
        {
            if (_starsPercent.ContainsKey(stars))
            {
                // The bar value is borrowed to place the marker and then restored, so the shown
                // progress does not change.
                var currentValue = _scoresProgressBar.value;
                _scoresProgressBar.value = _starsPercent[stars];
                var padding = 40f;
                // Markers stay inside 40 units of padding at each end. With a background width of
                // 480 and a threshold of 0.5, pos is 40 + 400 * 0.5 = 240.
                var pos = padding + (_scoresProgressBar.backgroundWidget.width - padding*2)*_scoresProgressBar.value;
                _stars[stars - 1].transform.localPosition = new Vector3(pos, _stars[stars - 1].transform.localPosition.y, 0f);
                _stars[stars - 1].Active = false;
                _stars[stars - 1].Refresh();
                _scoresProgressBar.value = currentValue;
            }
        }
        
        public void SetCurrentPercent()
        {
            // Reassigns the bar's own value so the stars and the right-end sprite match it again.
            CurrentProgress = _scoresProgressBar.value;
        }
    }
}
