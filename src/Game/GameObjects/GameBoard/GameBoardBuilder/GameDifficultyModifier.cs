/*
 * Remembers the date of the previous launch across sessions. The stored date is read once and
 * cached, and the date written on disposal becomes the next launch's previous date.
 * GameDifficultyController compares it with the current time to decide whether the long-absence
 * modifier applies.
 */
using System;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    /// <summary>
    /// Модификатор сложности уровней
    /// </summary>
    public class GameDifficultyModifier : PermanentSingleton<GameDifficultyModifier>
    {
        /// <summary>
        /// Дата последней сессии
        /// </summary>
        private const string PREVIOUS_SESSION_DATE_KEY = "previousSessionDate";

        /// <summary>
        /// Cached after the first read. Later calls ignore PlayerPrefs until the app restarts.
        /// </summary>
        private DateTime _previousSessionDate;
        private bool _isInitialized;
        private bool _testDateSet;

        /// <summary>
        /// Получение даты последней сессии
        /// </summary>
        /// <returns>последняя дата</returns>
        public DateTime GetPreviousLaunchDate()
        {
            if (!_isInitialized)
            {
                // A missing or unparsable value counts as now, which gives an elapsed time of 0
                // days.
                if (!DateTime.TryParse(PlayerPrefs.GetString(PREVIOUS_SESSION_DATE_KEY), out _previousSessionDate))
                {
                    _previousSessionDate = DateTime.Now;
                }

                _isInitialized = true;
            }

            return _previousSessionDate;
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Writes a date-only string in the current culture, the form TryParse reads back. When
            // a test date is set, the cached value is kept instead of today.
            if (_testDateSet)
            {
                PlayerPrefs.SetString(PREVIOUS_SESSION_DATE_KEY, _previousSessionDate.ToString("d"));
            }
            else
            {
                PlayerPrefs.SetString(PREVIOUS_SESSION_DATE_KEY, DateTime.Now.ToString("d"));
            }

            base.Dispose();
        }

        /// <summary>
        /// Изменить дату для тестов (если ручками подправить префе не получается)
        /// </summary>
        /// <param name="newDate">Новая дата</param>
        public void TestSetDate(DateTime newDate)
        {
            _testDateSet = true;

            // Before the first read, the date goes into PlayerPrefs so that read picks it up.
            // Afterwards only the cached value changes.
            if (!_isInitialized)
            {
                PlayerPrefs.SetString(PREVIOUS_SESSION_DATE_KEY, newDate.ToString("d"));
            }
            else
            {
                _previousSessionDate = newDate;
            }
        }
    }
}
