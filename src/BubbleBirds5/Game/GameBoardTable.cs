using System.Collections.Generic;
using UnityEngine;
using UniRx;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Model;
using DG.Tweening;
using BubbleBirds5.Controller;
using System;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Keeps board rows in a list whose position 0 may sit above screen index 0; _gameBoardDy is
    /// how many rows were inserted above, so screen index i lives at list position i +
    /// _gameBoardDy.
    /// </summary>
    public class GameBoardTable : Singleton<GameBoardTable>
    {
        private List<GameBoardRow> _gameBoard = new List<GameBoardRow>();                           /** Table item models */
        private int _boardRowsCount;                                                                /** Rows count of the gameboard */
        private int _gameBoardDy;

        public GameBoardTable()
        {
        
        }

        public override void Init()
        {
            base.Init();
            _gameBoard = new List<GameBoardRow>();
            _boardRowsCount = 0;
            _gameBoardDy = 0;
        }

        /** Add row to gameboard
          * newRow - new row to add 
          * */
        private void AddRow(GameBoardRow newRow)
        {
            _gameBoard.Add(newRow);
            UpdateRowsCount();
        }

        /** Update rows count and notify GameBoardManager to update its rows */
        private void UpdateRowsCount(int index = 1)
        {
            // Every add or remove goes through here so GameBoardManager is told of each change to
            // the row count.
            _boardRowsCount += index;
            Singleton<GameBoardManager>.Instance.UpdateRow();
        }

        /** If game board doesn't have enough rows, this method create rows until enought needed rows count.
         * top - top of screen index
         * bottom - bottom of scren index
         * */
        public void AddMissedRows(int top, int bottom)
        {
            // Appends rows downward until the bottom screen index maps inside the list; each new
            // row's Y is one bird step lower, e.g. the fourth row (count 3) gets Y = -3 * dy.
            while(bottom + _gameBoardDy >= _boardRowsCount)
            {
                AddRow(new GameBoardRow(-1 * _boardRowsCount * GameUtils.Instance.GetBirdDy()));
            }
            // Rows are inserted above only when top falls before list position 0; enough are
            // added that top maps to list position 0.
            if(top < -_gameBoardDy)
            {
                int missedTop = -top - _gameBoardDy;
                for(int i = 0; i < missedTop; i++)
                {
                    // Each inserted row sits one bird step above the current first row, and the
                    // offset grows by one so existing indices keep their rows.
                    _gameBoard.Insert(0, new GameBoardRow(_gameBoard[0].Y + GameUtils.Instance.GetBirdDy()));
                    _gameBoardDy += 1;
                    UpdateRowsCount();
                }
            }
        }

        /** Get GameBoardRow by index.
         * index - row index to get
         * */
        public GameBoardRow GetBoardRow(int index)
        {
            if(!IsRowAvailable(index))
            {
                return null;
            }
            // Screen index is shifted by the offset to reach the list position.
            return _gameBoard[index + _gameBoardDy];
        }

        /** Return "Is row with index parameter is avaiable or not" bool value.
         * index - row index to check
         * */
        public bool IsRowAvailable(int index)
        {
            return (index + _gameBoardDy >= 0) && (index + _gameBoardDy < _boardRowsCount);
        }

        /** Return "Is row with index parameter is abjacent gameboard or not" bool value.
         * index - row index to check
         * */
        public bool IsRowAjacentBoard(int index)
        {
            // On any level type other than the default, one row just above the board also counts
            // as adjacent; one row past the bottom always does.
            return (index + _gameBoardDy >= (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type != default(Model.Level.LevelType) ? -1 : 0))
                && !(index + _gameBoardDy > _boardRowsCount);
        }

        /** Return board row count value */
        public int GetRowsCount()
        {
            return _boardRowsCount;
        }

        /** Remove empty rows from board */
        public void RemoveEmptyRows()
        {
            // Keeps at least one row even when every row is empty.
            while (_boardRowsCount > 1 
                && _gameBoard[_boardRowsCount - 1].ElementCount == 0)
            {
                _gameBoard.RemoveAt(_boardRowsCount - 1);
                UpdateRowsCount(-1);
            }

            // Pegar tambem as fileiras lá de cima para rotation
            if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == Model.Level.LevelType.Rotate)
            {
                while (_boardRowsCount > 1
                    && _gameBoard[0].ElementCount == 0)
                {
                    _gameBoard.RemoveAt(0);
                    // Removing from the front shifts all positions, so the offset shrinks to keep
                    // screen indices stable.
                    _gameBoardDy -= 1;
                    UpdateRowsCount(-1);
                }
            }
        }
        
        public void ResetGameBoard()
        {
            _gameBoard = new List<GameBoardRow>();
            _boardRowsCount = 0;
            _gameBoardDy = 0;
        }
    }
}
