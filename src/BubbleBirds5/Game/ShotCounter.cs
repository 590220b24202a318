/*
 * Keeps the player's shot count for a level, shows it on a text mesh, and pulses the label while
 * the count is low. Apart from ResetShotCounter, the count changes only through AddCounter.
 * AddCounter updates the text and, through GameEventManager, switches the alarm and reports the
 * new count. Boost shots are queued in _additionalShots and added one at a time by a coroutine.
 * ShotsLeft holds a snapshot taken when the win animation starts.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{   public class ShotCounter : Singleton<ShotCounter>
    {
        /// <summary>
        /// Marks ShotsLeft as having no win snapshot yet; GetShotsLeft treats it like any other
        /// value not above zero.
        /// </summary>
        private const int SHOTS_MIN_BORDER = -1;
        
        [SerializeField] private tk2dTextMesh _counterText;
        private GameObject _counterTextObject;
        public Transform CountLabelPosition => _counterText.transform;

        private bool _alarmAnimationStart;
        private bool _isBoost;
        private bool _bonusAnimationStart;

        /// <summary>
        /// Moves granted by boosts or bonus adds, tracked apart from the plain count and added onto
        /// ShotsLeft when bonus shots play.
        /// </summary>
        private int _bonusMovesCount;

        private int _shotCounter;
        private int _shotsLeft;
        private int _startShotCounter;
        private int _additionalShots;

        public int BonusMovesCount
        {
            get => _bonusMovesCount;
            private set => _bonusMovesCount = value;
        }

        private int ShotCount
        {
            get => _shotCounter;
            set => _shotCounter = value;
        }

        private int ShotsLeft
        {
            get => _shotsLeft;
            set => _shotsLeft = value;
        }

        public override void Init()
        {
            base.Init();

            ShotsLeft = SHOTS_MIN_BORDER;
            _counterTextObject = _counterText.gameObject;
            
            Singleton<GameEventManager>.Instance.AlarmAnimationSetAction += SetAlarmAnimation;
            Singleton<GameEventManager>.Instance.WinAnimationStartedAction += SetShotsLeft;
        }

        /// <summary>
        /// With sendReport false, the count and text still change without any report, and a running
        /// alarm is still switched off.
        /// </summary>
        public void AddCounter(int shotCount, bool sendReport = true, bool bonuseAdd = false)
        {
            ShotCount += shotCount;

            if (bonuseAdd)
            {
                BonusMovesCount += shotCount;
            }

            _counterText.text = ShotCount + string.Empty;

            if (sendReport)
            {
                // Reports only when the alarm state changes. _alarmAnimationStart is set in
                // SetAlarmAnimation, which Init subscribes to the alarm event.
                if (ShotCount <= GameConsts.ShotCountMin)
                {
                    if (!_alarmAnimationStart)
                    {
                        Singleton<GameEventManager>.Instance.ReportAlarmAnimationSet(true);
                    }
                }
                else
                {
                    if (_alarmAnimationStart)
                    {
                        Singleton<GameEventManager>.Instance.ReportAlarmAnimationSet(false);
                    }
                }

                Singleton<GameEventManager>.Instance.ReportShotCounterUpdated(ShotCount);
            }
            else
            {
                if (_alarmAnimationStart)
                {
                    Singleton<GameEventManager>.Instance.ReportAlarmAnimationSet(false);
                }
            }
        }

        public int GetCounter()
        {
            return ShotCount;
        }

        private void SetShotsLeft()
        {
            ShotsLeft = ShotCount;
        }

        public int GetShotsLeft()
        {
            // Before the win snapshot ShotsLeft is -1, so the live count is returned; a snapshot
            // of 0 also falls back to the live count.
            if (ShotsLeft > 0)
            {
                return ShotsLeft;
            }

            return ShotCount;
        }

        public void PlayBoostAnimation(int movesCount)
        {
            _isBoost = true;
            ApplyExtraBirds(movesCount, true);
        }

        public void ApplyExtraBirds(int movesCount, bool isBought)
        {
            if (isBought)
            {
                BonusMovesCount += movesCount;
            }
            
            _additionalShots += movesCount;

            // Shots queued while the coroutine runs are picked up by its loop, so only one
            // coroutine adds shots at a time.
            if (!_bonusAnimationStart)
            {
                StartCoroutine(PlayBonusShotsAnimation());
            }
        }

        private void SetAlarmAnimation(bool startPlay)
        {
            if (startPlay)
            {
                // Tweens a value from 0 to π with endless loops. The label scale, 1 +
                // 0.5·sin(value), rises from 1 to 1.5 and back in each period.
                DOTween
                    .To(() => 0, OnValueUpdated, Mathf.PI, GameConsts.ShotCountAnimPeriod)
                    .SetLoops(-1)
                    .SetTarget(gameObject);               
            }
            else
            {
                // Kills the tween through its target, the game object, then restores the label's
                // normal scale.
                DOTween.Kill(gameObject);

                _counterTextObject.transform.localScale = Vector2.one;
            }

            _alarmAnimationStart = startPlay;
        }

        private void OnValueUpdated(float value)
        {
            _counterTextObject.transform.localScale = Vector2.one * (1 + .5f * Mathf.Sin(value));
        }

        private IEnumerator PlayBonusShotsAnimation()
        {
            _bonusAnimationStart = true;
            if (ShotsLeft > 0)
            {
                // Adds the whole accumulated bonus each time the coroutine starts after the
                // snapshot; for example, 4 left plus 3 bonus gives 7.
                ShotsLeft += BonusMovesCount;
            }
            while (_additionalShots > 0)
            {
                _additionalShots--;
                // Each shot goes through AddCounter with reporting on, so the alarm and update
                // events fire once per shot.
                AddCounter(1);

                yield return new WaitForSeconds(GameConsts.WinAnimationShootPause);
            }
            
            _bonusAnimationStart = false;
            Singleton<GameEventManager>.Instance.ReportBonusShotsUpdated();
        }

        public override void Dispose()
        {
            if (Singleton<GameEventManager>.Exist)
            {
                Singleton<GameEventManager>.Instance.AlarmAnimationSetAction -= SetAlarmAnimation;
                Singleton<GameEventManager>.Instance.WinAnimationStartedAction -= SetShotsLeft;
            }

            SetAlarmAnimation(false);
            StopAllCoroutines();
            base.Dispose();
        }

        public void ResetShotCounter()
        {
            SetAlarmAnimation(false);

            BonusMovesCount = 0;
            _additionalShots = 0;
            ShotCount = 0;
            ShotsLeft = SHOTS_MIN_BORDER;
            _alarmAnimationStart = false;
            StopAllCoroutines();
            _bonusAnimationStart = false;
        }

        [ContextMenu("SetFiveShots")]
        private void SetFiveShots()
        {
            // Can be run from the component's inspector context menu. It adds the difference so
            // the count lands on exactly 5; from 12, for example, it adds -7.
            AddCounter(5 - ShotCount);
        }
    }
}
