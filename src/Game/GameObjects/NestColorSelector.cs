/*
 * Picks the color of the next nest bullet at random, weighted by how often each of six colors
 * appears in the board's visible rows. GetVisibleColors sums per-color counts row by row.
 * GetNextColor drops its last pick and turns the counts into percentages. It then caps the color
 * already in the nest at 5%, spreads the excess over the other colors, and rolls 0 to 99 against
 * the running totals. The pick is stored in _previousColor, so each call depends on the one
 * before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Game;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game.Birds;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using Random = System.Random;

namespace Game.GameObjects
{
    public class NestColorSelector : INestColorSelector
    {
        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;
        /// <summary>
        /// Holds -1 until the first pick, then the index of the last color returned.
        /// </summary>
        private int _previousColor = -1;

        public NestColorSelector()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        public BulletType GetNextColor(BulletType existingColor)
        {
            int nextBulletColor = -1;

            int [] visibleColors = GetVisibleColors();

            int existingColorIndex = (int) existingColor;

            _logger.LogFormat(this, "Existing color is {0}", existingColor);

            if (_previousColor != -1)
            {
                _logger.LogFormat(this, "Exclude {0}", (Color) _previousColor);
                // Dropping the last pick before summing means it can't repeat while any other
                // color is visible.
                visibleColors[_previousColor] = 0;
            }

            Dictionary<int, float> colorChances = new Dictionary<int, float>();

            int sum = visibleColors.Sum();

            for (int i = 0; i < 6; i++)
            {
                if (visibleColors[i] > 0)
                {
                    colorChances.Add(i, visibleColors[i] * 100.0f / sum);
                    _logger.LogFormat(this, "{0} {1} = {2}%", visibleColors[i], (Color) i,
                        colorChances[i]);
                }
            }

            if (colorChances.ContainsKey(existingColorIndex) && colorChances.Count > 1 &&
                colorChances[existingColorIndex] > 5f)
            {
                // Example: counts of 6, 3 and 1 give 60%, 30% and 10%. If the first is the
                // existing color, delta = (60 − 5) / 2 = 27.5, which gives 5%, 57.5% and 37.5%,
                // still 100 in total.
                float delta = (colorChances[existingColorIndex] - 5f) / (colorChances.Count - 1);
                for (int i = 0; i < 6; i++)
                {
                    if (visibleColors[i] > 0)
                    {
                        if (i != existingColorIndex)
                        {
                            colorChances[i] += delta;
                        }
                        else
                        {
                            colorChances[i] = 5;
                        }
                        
                        
                        _logger.LogFormat(this, "{0} ajusted to {1}%", (Color) i, colorChances[i]);
                    }
                }
            }
            else
            {
                _logger.LogFormat(this, "No ajusments required");
            }

            if (sum > 0)
            {
                // The int overload excludes its upper bound, so the roll runs from 0 to 99 and
                // stays within the 100% that the chances add up to.
                int randomRoll = UnityEngine.Random.Range(0, 100);
                _logger.LogFormat(this, "Roll d100 = {0}%", randomRoll);
                float currentRange = 0;
                foreach (var item in colorChances)
                {
                    _logger.LogFormat(this, "{0} range = ({1} - {2})%", (Color) item.Key, currentRange,
                        currentRange + item.Value);
                    currentRange += item.Value;
                    // With chances of 5, 57.5 and 37.5 in that order, a roll of 40 passes 5 and
                    // stops at 62.5, choosing the second color.
                    if (randomRoll <= currentRange)
                    {
                        _logger.LogFormat(this, "{0} - is next color!", (Color) item.Key);
                        nextBulletColor = item.Key;
                        break;
                    }
                }
            }
            else if (_previousColor != -1)
            {
                _logger.LogFormat(this, "no visible colors, take previous {0}!", (Color) _previousColor);
                nextBulletColor = _previousColor;
            }
            else
            {
                // With an empty board and no earlier pick, any of the six colors, 0 to 5, can be
                // chosen.
                nextBulletColor = UnityEngine.Random.Range(0, 6);
                _logger.LogFormat(this, "no colors at all (?!) random = {0}!", (Color) nextBulletColor);
            }

            _previousColor = nextBulletColor;
            return (BulletType) nextBulletColor;
        }

        private int[] GetVisibleColors()
        {
            int rowCount = Singleton<GameBoardTable>.Instance.GetRowsCount();

            int[] visibleColors = new int[6];
            // Counts down from the highest row index and stops at the row count or the visible row
            // limit, whichever is smaller.
            int visibleRowCount = 1;
            for (; visibleRowCount <= rowCount && visibleRowCount <= Singleton<GameUtils>.Instance.GetVisibleRowsCount(); visibleRowCount++)
            {
                // Missing rows are skipped but are still included in the logged total.
                if (Singleton<GameBoardTable>.Instance.GetBoardRow(rowCount - visibleRowCount) != null)
                {
                    visibleColors =
                        AddArrays(visibleColors,
                            Singleton<GameBoardTable>.Instance.GetBoardRow(rowCount - visibleRowCount)
                                .GetRowColors());
                }
            }
            _logger.LogFormat(this, "=======Checked {0} rows=======", visibleRowCount - 1);
            return visibleColors;
        }

        private int [] AddArrays(int [] arr1, int [] arr2)
        {
            int [] result = new int[6];
            for (int i = 0; i < 6; i++)
            {
                result[i] = arr1[i] + arr2[i];
            }

            return result;
        }
    }
}
