/*
 * Extends the idle loop so a click on an NGUI trigger plays a one-shot tap animation from a
 * separate weighted or sequential list. The idle wait is cancelled first so it cannot cut in. When
 * the tap animation's duration ends, idle playback resumes immediately, without the pause. Two
 * named Spine events switch tapping off and back on while an animation runs. A flag ignores
 * further clicks until the current tap animation has finished.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Spine;

namespace BubbleBirds5.SpineAnim
{
    public class TapSpineAnimManager : SpineAnimManager
    {
        #region SpineAnimation overrides

        [Header("_______Tap part______")]
        [SerializeField]
        private UIEventTrigger _uIEvent;

        [SerializeField]
        private bool _isRandomTapAnim = true;

        [SerializeField]
        private List<AnimData> _tapAnimationData = new List<AnimData>();

        [SpineEvent()]
        [SerializeField]
        private string _blockTapEvent = string.Empty;

        [SpineEvent()]
        [SerializeField]
        private string _unBlockTapEvent = string.Empty;

        /// <summary>
        /// These are independent of the base class's private fields of the same names, so tap and
        /// idle sequences keep separate positions.
        /// </summary>
        private AnimData _curAnim;

        private int _curNumAnim;

        private float? _totalTapPercent;

        /// <summary>
        /// True from a click until the tap animation's duration has elapsed; further clicks are
        /// ignored meanwhile.
        /// </summary>
        private bool _isStartAnim;

        /// <summary>
        /// Set and cleared only by the block and unblock Spine events.
        /// </summary>
        private bool _isBlockTap;

        private float TotalTapPercent
        {
            get
            {
                if (!_totalTapPercent.HasValue)
                {
                    _totalTapPercent = GetTotalPercent(_tapAnimationData);
                }
                return _totalTapPercent.Value;
            }
        }
        #endregion

        #region MonoBehaviour
        private void Start()
        {
            if (_uIEvent != null)
            {
                // Clearing first leaves this component as the only click handler on the trigger.
                _uIEvent.onClick.Clear();
                _uIEvent.onClick.Add(new EventDelegate(OnClickArea));
            }
        }

        protected override void OnEnable()
        {
            // Forces the tap weights to be summed again, mirroring the idle cache reset done by
            // the base.
            _totalTapPercent = null;

            base.OnEnable();
        }

        protected override void HandleEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == _blockTapEvent)
            {
                _isBlockTap = true;
            }
            // The unblock check runs second, so if both settings name the same event the result is
            // unblocked.
            if (e.Data.Name == _unBlockTapEvent)
            {
                _isBlockTap = false;
            }

            base.HandleEvent(trackEntry, e);
        }
        #endregion
        #region Private methods
        private AnimData GetTapAnim()
        {
            int result = 0;

            if (_isRandomTapAnim)
            {
                result = GetNumRandomAnim(_tapAnimationData, TotalTapPercent);
            }
            else
            {
                result = GetNumNextAnim();
            }

            _curNumAnim = result;

            return _tapAnimationData[result];
        }

        /// <summary>
        /// Wraps to 0 past the end of the tap list; with 3 tap entries the picks run 1, 2, 0, 1.
        /// </summary>
        private int GetNumNextAnim()
        {
            int result = _curNumAnim + 1;
            if (result >= _tapAnimationData.Count)
                result = 0;

            return result;
        }

        private void OnClickArea()
        {
            if (_isStartAnim || _isBlockTap)
            {
                return;
            }

            // Cancels the pending idle wait so its callback cannot start an idle animation over
            // the tap animation.
            StopAnim();

            _isStartAnim = true;

            PlayAnim(GetTapAnim(), OnEndTapAnim);
        }

        private void OnEndTapAnim()
        {
            _isStartAnim = false;

            // Goes straight to the next idle animation, skipping the configured idle pause.
            PlayNextAnimIdle();
        }
        #endregion
    }
}
