/*
 * Drives the bonus progress bar and its chest icons. Initialize draws the saved state.
 * AnimateProgress then tweens the current chest's value from the saved figure to the controller's
 * present one, redrawing the bar and chest icon on each step, plays the unblock animation if that
 * chest became complete, and finally calls the caller's callback. SetNewState redraws everything
 * from present figures. The bar is cumulative across chests: each value and maximum is offset by
 * the previous chest's TargetValue, so the bar shows the whole track while the tween works on the
 * current chest's own numbers.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.Logger;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using DG.Tweening;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.BonusLocation.View
{
    public class BonusProgressView : MonoBehaviour
    {
        [SerializeField] private float _durationAnim = 1.5f;
        [SerializeField] private UIProgressBar _progressBar;
        [SerializeField] private UILabel _progressLabel;
        [SerializeField] private BonusChestIconView[] _chests;

        private IBonusProgressController _progress;
        private CustomLogProvider _logger;

        /// <summary>
        /// Tween state shared between AnimateProgress and the DOTween callbacks; the value is an
        /// int, so the tween moves in whole steps.
        /// </summary>
        private int _animProgressBarValue;
        private int _progressBarMaxValue;
        private int _progressBarOffset;
        private bool _needAnimUnblock;
        private BonusChestIconView _animChest;
        private Action _onCompleteAnim;
        
        public void Initialize(IBonusProgressController progress)
        {
            _progress = progress;
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;

            SetOldState();
        }

        public void AnimateProgress(Action onComplete)
        {
            _onCompleteAnim = onComplete;

            int chestIndex = _progress.CurrentChestNumber;
            var oldProgress = _progress.SavedChestProgress;
            var curOldChestData = oldProgress[chestIndex];
            // With the previous chest's target at 30 and the current chest at 5/20 before and
            // 12/20 now, the bar starts at 35/50 and the tween runs it to 42/50.
            _progressBarOffset = _progress.GetProgressByChest(chestIndex - 1).TargetValue;
            UpdateProgressBar(curOldChestData.CurrentValue + _progressBarOffset, 
                curOldChestData.MaxValue + _progressBarOffset);

            _animChest = _chests[chestIndex];

            _animProgressBarValue = curOldChestData.CurrentValue;
            _progressBarMaxValue = curOldChestData.MaxValue;

            var newProgress = GetNewProgress();

            var curNewChestdData = newProgress[chestIndex];
            // With no increase there is no tween and the callback runs at once, so a chest that
            // was already complete gets no unblock animation here.
            if (curOldChestData.CurrentValue < curNewChestdData.CurrentValue)
            {
                _needAnimUnblock = curNewChestdData.IsComplete;

                DOTween.To(() => _animProgressBarValue, x => _animProgressBarValue = x, 
                        curNewChestdData.CurrentValue, _durationAnim)
                    .OnUpdate(OnUpdateAnimProgressBar)
                    .OnComplete(OnCompleteAnimProgressBar);
            }
            else if(_onCompleteAnim != null)
            {
                _onCompleteAnim();
            }
        }

        public void SetNewState()
        {
            _logger.LogFormat(this, "SetNewState");
            var newProgress = GetNewProgress();
            var curChestIndex = _progress.CurrentChestNumber;
            var curChestProgress = _progress.GetProgressByChest(curChestIndex);
            var prevChestProgress = _progress.GetProgressByChest(curChestIndex - 1);

            UpdateChests(newProgress);
            UpdateProgressBar(curChestProgress.CurrentValue + prevChestProgress.TargetValue, 
                curChestProgress.MaxValue + prevChestProgress.TargetValue);
        }

        private void SetOldState()
        {
            _logger.LogFormat(this, "SetOldState");
            var oldProgress = _progress.SavedChestProgress;
            var curChestIndex = _progress.CurrentChestNumber;
            var curOldChestData = oldProgress[curChestIndex];

            var prevOldChestProgress = _progress.GetProgressByChest(curChestIndex - 1);

            UpdateChests(oldProgress);
            UpdateProgressBar(curOldChestData.CurrentValue + prevOldChestProgress.TargetValue, 
                curOldChestData.MaxValue + prevOldChestProgress.TargetValue);
        }

        private List<BonusProgress> GetNewProgress()
        {
            var result = new List<BonusProgress>();
            for (var i = 0; i < _chests.Length; ++i)
            {
                var chestProgress = _progress.GetProgressByChest(i);
                result.Add(chestProgress);
            }

            return result;
        }

        private void UpdateChests(List<BonusProgress> chestProgress)
        {
            // Stops at the shorter of the view array and the progress list, leaving extra chests
            // or extra entries untouched.
            for (int i = 0; i < _chests.Length && i < chestProgress.Count; ++i)
            {
                var chest = _chests[i];
                chest.UpdateState(chestProgress[i]);
            }
        }

        private void OnUpdateAnimProgressBar()
        {
            UpdateProgressBar(_animProgressBarValue + _progressBarOffset, _progressBarMaxValue + _progressBarOffset);
            // Passing false keeps the chest's look unchanged during the tween and lights only the
            // markers and the label; the maximum also serves as the target shown.
            _animChest.UpdateState(new BonusProgress(_animProgressBarValue, _progressBarMaxValue, _progressBarMaxValue), false);
        }

        private void OnCompleteAnimProgressBar()
        {
            // The unblock animation plays only when the new value reached the chest's maximum, and
            // the callback then waits for its delay.
            if (_needAnimUnblock)
            {
                _animChest.PlayAnimUnblock(OnEndAnimUnblockChest);
            }
            else
            {
                OnEndAnimUnblockChest();
            }
        }

        private void OnEndAnimUnblockChest()
        {
            if (_onCompleteAnim != null)
            {
                _onCompleteAnim();
            }
        }

        private void UpdateProgressBar(int currentValue, int maxValue)
        {
            // Converting to float keeps the ratio fractional: 35 of 50 sets the bar to 0.7.
            _progressBar.value = (currentValue*1f)/maxValue;
            _progressLabel.text = string.Format("{0}/{1}", currentValue, maxValue);
        }
    }
}
