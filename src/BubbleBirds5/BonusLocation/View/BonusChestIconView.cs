/*
 * Draws one chest in the bonus progress strip: a localized target label, an in-progress or
 * complete look, and a row of point markers lit as the value grows. UpdateState refreshes the
 * label and markers on every call but switches the chest look only when needUnblockChest is true,
 * which lets a running tween redraw the markers without opening the chest. PlayAnimUnblock plays
 * the lock clip and calls back after a fixed delay. ChestPointProgress is a single marker that
 * shows one of its two sprites.
 */
using System;
using System.Collections;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.SpineAnim;
using Spine.Unity;
using UnityEngine;

namespace BubbleBirds5.BonusLocation.View
{
    public class BonusChestIconView : MonoBehaviour
    {
        private const string OPEN_ANIM = "Opened";
        private const string OPEN_LOCK = "OpenLock";
        
        [SerializeField] private float _durationUnblock = 0.5f;
        [SerializeField] private UILabel _needProgressLabel;
        [SerializeField] private GameObject _inProgressState;
        [SerializeField] private GameObject _completeState;
        [SerializeField] private ChestPointProgress _chestCompleteProgress;
        [SerializeField] private ChestPointProgress[] _chestProgress;
        [SerializeField] private Animation _animLockIcon;
        [SerializeField] private SpineAnimManager _idleAnim;
        [SerializeField] private SkeletonAnimation _chestAnim;

        public void UpdateState(BonusProgress curProgress, bool needUnblockChest = true)
        {
            _needProgressLabel.text = string.Format(
                I2.Loc.ScriptLocalization.Get("BonusLocation/ChestProgress"), curProgress.TargetValue);

            if (needUnblockChest)
            {
                NGUITools.SetActive(_inProgressState, !curProgress.IsComplete);
                NGUITools.SetActive(_completeState, curProgress.IsComplete);
                _chestCompleteProgress.SetStateComplete(curProgress.IsComplete);
                // The idle animation runs only while the chest is incomplete; a complete chest
                // plays the Opened animation instead.
                _idleAnim.enabled = !curProgress.IsComplete;
                if (curProgress.IsComplete)
                {
                    _chestAnim.PlayAnim(OPEN_ANIM);
                }
            }

            UpdateProgress(curProgress);
        }

        public void PlayAnimUnblock(Action onComplete)
        {
            _animLockIcon.Play(OPEN_LOCK);
            // The callback is timed by _durationUnblock, not by the clip's own length, and nothing
            // links the two values.
            StartCoroutine(WaitEndAnim(_durationUnblock, onComplete));
        }

        private IEnumerator WaitEndAnim(float duration, Action onComplete)
        {
            yield return new WaitForSeconds(duration);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void UpdateProgress(BonusProgress curProgress)
        {
            // Markers split MaxValue into Length+1 equal steps, leaving the last step to the chest
            // itself: MaxValue 10 with 4 markers gives targets 2, 4, 6 and 8.
            var valPerChest = (float) curProgress.MaxValue/ (_chestProgress.Length + 1);
            for (var i = 0; i < _chestProgress.Length; ++i)
            {
                var chest = _chestProgress[i];
                var targetVal = Mathf.RoundToInt((i + 1) * valPerChest);
                chest.SetStateComplete(curProgress.CurrentValue >= targetVal);
            }
        }
    }
}

public class ChestPointProgress : MonoBehaviour
{
    [SerializeField] private GameObject _sprInProgress;
    [SerializeField] private GameObject _sprComplete;

    public void SetStateComplete(bool val)
    {
        // Exactly one of the two sprites is active after this call.
        NGUITools.SetActive(_sprComplete, val);
        NGUITools.SetActive(_sprInProgress, !val);
    }
}
