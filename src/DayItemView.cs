/*
 * One cell of the day strip. InitItem gives it a 1-based day number and a localized "day N" label,
 * and SetState switches between its active and inactive objects and sets the label colour.
 */
using BubbleBirds5.View.DailyBonus;
using UnityEngine;
using I2.Loc;

    public class DayItemView : MonoBehaviour
    {
        public enum DayChestState
        {
            Undefined = 0,
            Opened = 1,
            Current = 2,
            Completed = 3,
        }

        [SerializeField] private GameObject _active;
        [SerializeField] private GameObject _noActive;
        [SerializeField] private GameObject _best;
        [SerializeField] private UILabel _lbDay;
        [SerializeField] private Color _clLbDayCompleted;
        [SerializeField] private Color _clLbDayCurrent;
        [SerializeField] private Color _clLbDayOpened;

        /// <summary>
        /// Stays -1 until InitItem runs, which is below any day, so an uninitialised cell would be
        /// marked Completed.
        /// </summary>
        private int _day = -1;

        public int CurDay
        {
            get
            {
                return _day;
            }
        }

        public void InitItem(int day)
        {
            _day = day;
            _lbDay.text = string.Format("{0} {1}", ScriptLocalization.Get("CommonView/DailyBonus_day"), day);
        }

        public void SetMarkBestReward(bool val)
        {
            NGUITools.SetActive(_best, val);
        }

        public void SetState(DayChestState state)
        {
            // Both objects are hidden first, so Undefined leaves both hidden and keeps the last
            // label colour.
            NGUITools.SetActive(_active, false);
            NGUITools.SetActive(_noActive, false);
            switch (state)
            {
                // Opened and Current both show the active object and differ only in label colour.
                case DayChestState.Opened:
                    NGUITools.SetActive(_active, true);
                    _lbDay.color = _clLbDayOpened;
                    break;
                case DayChestState.Current:
                    NGUITools.SetActive(_active, true);
                    _lbDay.color = _clLbDayCurrent;
                    break;
                case DayChestState.Completed:
                    NGUITools.SetActive(_noActive, true);
                    _lbDay.color = _clLbDayCompleted;
                    break;
                default:
                    break;
            }

        }
    }
