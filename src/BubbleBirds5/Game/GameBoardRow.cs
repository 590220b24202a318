/*
 * Holds one horizontal row of board elements by column and keeps per-colour counts of its colored
 * elements. It notifies the board when the row becomes full, loses its last element, or stops
 * being full.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Game.Birds;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public sealed class GameBoardRow
    {
        public readonly float Y;
        public int ElementCount;
        private readonly List<GameElementBase> _gameRow;

        /// <summary>
        /// Column offset, where list index = column - _dX; it turns negative when an element is
        /// added left of the stored range.
        /// </summary>
        private int _dX;
        private int[] _colorsCounter;

        public GameBoardRow(float yCoordinate)
        {
            Y = yCoordinate;
            ElementCount = 0;
            _dX = 0;
            _gameRow = new List<GameElementBase>();
            _colorsCounter = new int[6];
            for (var i = 0; i < GameConsts.RowLength; i++)
                _gameRow.Add(null);
        }

        public void AddElement(int column, GameElementBase element)
        {
            // Example: with _dX 0, adding at column -2 inserts two nulls at the front and sets _dX
            // to -2, so the element lands at index 0. Adding at column 12 to a 10-slot row appends
            // 12 - 9 = 3 nulls.
            if (column - _dX < 0)
            {
                for (var i = 0; i > column - _dX; i--)
                    _gameRow.Insert(0, null);
                _dX += column - _dX;
            }
            if (column - _dX >= _gameRow.Count)
            {
                var missing = column - _dX - (_gameRow.Count - 1);
                for (var i = 0; i < missing; i++)
                    _gameRow.Add(null);
            }
            // The count rises only when the slot was empty, so overwriting an element doesn't
            // count it twice.
            if (_gameRow[column - _dX] == null)
                ElementCount++;
            _gameRow[column - _dX] = element;
            var bird = element as GameElementColored;

            if (bird != null)
            {
                _colorsCounter[(int) bird.Color]++;
            }

            if (LevelController.Instance.CurrentLevel.Type == LevelType.Normal && ElementCount == GameConsts.RowLength)
            {
                GameUtils.Instance.UpdateFullRow((int) Y / GameConsts.CellWidth, true);
            }
        }

        public GameElementBase GetElement(int column)
        {
            if (column - _dX >= 0 && column - _dX < _gameRow.Count)
                return _gameRow[column - _dX];
            return null;
        }

        public void RemoveElement(int column, Color elementColor)
        {
            // The colour count drops only for an occupied slot with a positive count, so it never
            // goes negative.
            if (_colorsCounter[(int) elementColor] > 0 && _gameRow[column - _dX] != null)
            {
                _colorsCounter[(int) elementColor] -= 1;
            }
            RemoveElement(column);
        }

        public void RemoveElement(int column)
        {
            // Unlike GetElement, there is no range check here: column - _dX must be a valid index
            // or the list throws.
            if (_gameRow[column - _dX] != null)
                ElementCount--;
            _gameRow[column - _dX] = null;
            if (ElementCount == 0)
            {
                GameBoardManager.Instance.UpdateRow();
            }
            // Clears the full-row flag once a full row drops to one below full; this is skipped
            // for rows at y 0 or below.
            if (LevelController.Instance.CurrentLevel.Type == LevelType.Normal && ElementCount == GameConsts.RowLength - 1 && Y > 0f)
            {
                GameUtils.Instance.UpdateFullRow((int) Y / GameConsts.CellWidth, false);
            }
        }

        public List<GameElementBase> GetWholeRow()
        {
            return _gameRow;
        }

        public int[] GetRowColors()
        {
            return _colorsCounter;
        }
    }
}
