/*
 * Randomly colors a level pattern on a six-neighbor grid by growing same-colored clusters
 * ("domens"). CreateRandomBoard stores its arguments in fields and fills a padded rectangle with
 * Color.Undefined. For each still-uncolored pattern cell it calls BuildDomen, which walks a random
 * chain of neighbors through SetNextChainLink and GetSortedPointNeighbours and paints the chain
 * with one color from GetRandomColor. Classifying neighbors also records the colors already
 * touching the cluster, so GetRandomColor can avoid them. Init must run first to set the logger,
 * and _usedColors carries over from one board to the next.
 */
using System.Collections.Generic;
using System.Linq;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Game;
using UnityEngine;
using BubbleBirds5.Game;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace Game.GameObjects.GameBoard.GameBoardGenerator
{
    public sealed class GameBoardGenerator : IGameBoardGenerator
    {
        /// <summary>
        /// Colors handed out recently. GetRandomColor steers away from them and empties the set
        /// once it holds as many colors as are available, so colors rotate across clusters.
        /// CreateRandomBoard never resets it.
        /// </summary>
        private readonly HashSet<Color> _usedColors = new HashSet<Color>();
        /// <summary>
        /// Colors of painted cells found next to the cluster being built. The set is cleared at the
        /// start of each BuildDomen and excluded by GetRandomColor.
        /// </summary>
        private readonly HashSet<Color> _currentDomenNeigbourColors = new HashSet<Color>();
        
        private Dictionary<GameBoardPoint, ElementType> _levelPattern;
        /// <summary>
        /// Target cluster size. Its floor and ceiling bound the size chosen for each cluster, and
        /// the ceiling also sets the padding around the board.
        /// </summary>
        private float _domenSizeFloat;
        private int _domenSizeMin;
        private int _domenSizeMax;
        private int _currentDomenSize;

        private int _xMin;
        private int _xMax;
        private int _yMin;
        private int _yMax;

        private Color[] _availableColors;

        /// <summary>
        /// Output over the padded rectangle. Cells no cluster reaches stay Color.Undefined, and
        /// that includes all padding.
        /// </summary>
        private Dictionary<GameBoardPoint, Color> _resultBoard;
        private Dictionary<GameBoardPoint, int> _currentDomen;

		private	CustomLogProvider _logger;

        /// <summary>
        /// Must be called before CreateRandomBoard, which logs through _logger at once.
        /// </summary>
        public void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        public Dictionary<GameBoardPoint, Color> CreateRandomBoard(Dictionary<GameBoardPoint, ElementType> levelPattern, int xMin, int xMax, int yMin, int yMax, Color[] availableColors, float domenSize)
        {
            _levelPattern = levelPattern;
            _availableColors = availableColors;
            _domenSizeFloat = domenSize;
            // For example, 3.3 gives a min of 3 and a max of 4, while an integer such as 4 gives 4
            // for both, so every cluster aims at that exact size.
            _domenSizeMin = (int) Mathf.Floor(_domenSizeFloat); 
            _domenSizeMax = (int) Mathf.Ceil(_domenSizeFloat); 
            _xMin = xMin;
            _xMax = xMax;
            _yMin = yMin;
            _yMax = yMax;
            _resultBoard = new Dictionary<GameBoardPoint, Color>();

            _logger.LogFormat(this, "<color=red>=====================================================</color>");
            _logger.LogFormat(this, "<color=red>CreateRandomBoard xMin = {0}, xMax = {1}, yMin = {2}, yMax = {3}, _dSize = {4}, _colors = {5}</color>", xMin, xMax, yMin, yMax, domenSize, availableColors.Length);
            _logger.LogFormat(this, "<color=red>=====================================================</color>");

            InitResultBoard();

            foreach (var item in levelPattern)
            {
                // Cells painted by an earlier cluster's walk are skipped, so clusters start only
                // on uncolored pattern cells. Every pattern key must lie inside the padded
                // rectangle, or the indexer throws.
                if(_resultBoard[item.Key] == Color.Undefined)
                {
                    BuildDomen(item.Key);
                }
            }

            return _resultBoard;
        }

        // инициализируем пустыми значениями наше игровое поле
        private void InitResultBoard()
        {
            // Pads by _domenSizeMax on each side, with an exclusive upper bound. For example, with
            // xMin 0, xMax 10 and a max of 4, x runs from -4 to 13, so edge neighbors exist as
            // keys and IsPointOutOfBoard then classifies them.
            for (int x = _xMin - _domenSizeMax; x < _xMax + _domenSizeMax; x++)
            {
                for (int y = _yMin - _domenSizeMax; y < _yMax + _domenSizeMax; y++)
                {
                    _resultBoard.Add(new GameBoardPoint(x, y), Color.Undefined);
                }    
            }
        }

        // пытаемся построить домен
        private void BuildDomen(GameBoardPoint startPoint)
        {
            var curPoint = startPoint;
            // Resets the per-cluster state. The neighbor scan of the start cell below runs only to
            // record the colors around it; its returned lists are not used.
            _currentDomen = new Dictionary<GameBoardPoint, int>();
            _currentDomenNeigbourColors.Clear();

            // чтобы занести в список цвета вокруг
            var list = GetSortedPointNeighbours(startPoint);

            _currentDomen.Add(curPoint, 1);

            var currentPointDomenBody = curPoint;

            // Chooses the larger size with a probability equal to the fractional part. For 3.3, a
            // roll of 0.3 or less (about 30%) gives 4, and anything else gives 3.
            if (Random.Range(0, 1f) <= _domenSizeFloat - _domenSizeMin)
            {
                _currentDomenSize = _domenSizeMax;
            } else
            {
                _currentDomenSize = _domenSizeMin;
            }

            _logger.LogFormat(this, "<color=red>=====================================================</color>");
            _logger.LogFormat(this, "<color=orange>BuildDomen({2}) - {0}, {1}</color>", startPoint.X, startPoint.Y, _currentDomenSize);

            var iter = 1;
            // Each pass adds at most one cell, so a cluster ends with at most _currentDomenSize
            // cells, the start included. The walk stops early on null (blocked at the edge) or on
            // a cell already in the cluster, which is what SetNextChainLink returns when no free
            // neighbor remains. Colors are gathered only from cells a step is taken from, so the
            // last added cell's neighbors are never scanned.
            for (iter = 1; iter < _currentDomenSize; iter++)
            {
                currentPointDomenBody = SetNextChainLink(currentPointDomenBody);

                if (currentPointDomenBody != null)
                {
                    _logger.LogFormat(this, "<color=yellow> -- SET {0} element -> {1}, {2}</color>", iter, currentPointDomenBody.X, currentPointDomenBody.Y);

                    if (!_currentDomen.ContainsKey(currentPointDomenBody))
                    {
                        _currentDomen.Add(currentPointDomenBody, 1);
                    } else
                    {
                        _logger.LogFormat(this, "<color=red> -- {0} element {1}, {2} is ALREADY IN DOMEN</color>", iter, currentPointDomenBody.X, currentPointDomenBody.Y);
                        break;
                    }

                } else
                {
                    _logger.LogFormat(this, "<color=red> -- BREAK</color>");
                    break;
                }
            }

            // мы достигли конца чейна, ставим цвета на пройденные от текущего цвета

            Color color = GetRandomColor();

            _logger.LogFormat(this, " -- set <color={0}>{0}</color>", color);

            // Gives all cluster cells one color, which also marks them as done for the loop in
            // CreateRandomBoard.
            foreach (var item in _currentDomen.Keys)
            {
                _resultBoard[item] = color;
            }
            
            _logger.LogFormat(this, "<color=red>----------------------------------------------------</color>");
        }

        // выстраиваем цепочку
        private GameBoardPoint SetNextChainLink(GameBoardPoint currentPoint)
        {
            // Priority order: first a free pattern neighbor; otherwise null if any neighbor is
            // beyond the board; otherwise a free cell outside the pattern; otherwise the unchanged
            // input point, which BuildDomen treats as the end. Because an edge neighbor ends the
            // chain before non-pattern cells are tried, clusters near the edge can come out
            // shorter.
            var pointSlices = GetSortedPointNeighbours(currentPoint);

            // есть свободные
            if (pointSlices[0].Count > 0)
            {
                currentPoint = GetRandomPoint(pointSlices[0]);
            }
            else
            // уперлись в крайний
            if (pointSlices[3].Count > 0)
            {
                return null;
            }
            else
            // нету свободных в паттерне, работаем с остальными
            if (pointSlices[1].Count > 0)
            {
                currentPoint = GetRandomPoint(pointSlices[1]);
            }

            return currentPoint;
        }
        
        // получаем упорядоченный список соседей
        private List<GameBoardPoint>[] GetSortedPointNeighbours(GameBoardPoint point)
        {
            // SetNextChainLink depends on the fixed index order of the returned array: 0 free
            // pattern cells, 1 free non-pattern cells, 2 painted cells, 3 cells absent from the
            // board or outside its bounds. Cells already in the current cluster go into no list at
            // all.
            var positiveList = new List<GameBoardPoint>(); // для свободных точек из актуального паттерна
            var negativeList = new List<GameBoardPoint>(); // для свободных точек вне актуального паттерна
            var neutralList = new List<GameBoardPoint>(); // для занятых точек
            var uselessList = new List<GameBoardPoint>(); // за пределами игрового поля

            GameBoardPoint[] pointNeighbours = GetPointNeighbours(point);

            // распределяем соседей по листам в порядке приоритета
            for (int i = 0; i < pointNeighbours.Length; i++)
            {
                if (_resultBoard.ContainsKey(pointNeighbours[i]))
                {
                    if (_currentDomen.ContainsKey(pointNeighbours[i]))
                    {
                        _logger.LogFormat(this, "<color=white> - already in domen, skip {0}, {1}</color>", pointNeighbours[i].X, pointNeighbours[i].Y);
                    } else if (_resultBoard[pointNeighbours[i]] != Color.Undefined) // если закрашен, в цепочку не идет, но попадает на заметку, чтобы цвет в домене не подсвечивался
                    {
                        neutralList.Add(pointNeighbours[i]);

                        // This side effect feeds the exclusion set in GetRandomColor, and every
                        // scan during a walk adds to it.
                        if (!_currentDomenNeigbourColors.Contains(_resultBoard[pointNeighbours[i]]))
                        {
                            _currentDomenNeigbourColors.Add(_resultBoard[pointNeighbours[i]]);
                        }


                        _logger.LogFormat(this, "<color=#F7FF65> - add colored {0}, {1} - {2}</color>", pointNeighbours[i].X, pointNeighbours[i].Y, _resultBoard[pointNeighbours[i]]);
                    } else if (IsPointOutOfBoard(pointNeighbours[i]))
                    {
                        _logger.LogFormat(this, "<color=#FF6565> - add beyond {0}, {1}</color>", pointNeighbours[i].X, pointNeighbours[i].Y);
                        uselessList.Add(pointNeighbours[i]);
                    } else
                    if (_levelPattern.ContainsKey(pointNeighbours[i]))
                    {
                        _logger.LogFormat(this, "<color=#9DFF65> - add free AND in pattern {0}, {1}</color>", pointNeighbours[i].X, pointNeighbours[i].Y);
                        positiveList.Add(pointNeighbours[i]);
                    }
                    else
                    {
                        _logger.LogFormat(this, "<color=#9DFF65> - add free {0}, {1}</color>", pointNeighbours[i].X, pointNeighbours[i].Y);
                        negativeList.Add(pointNeighbours[i]);
                    }
                }
                else
                {
                    _logger.LogFormat(this, "<color=#FF6565> - add beyond?? {0}, {1}</color>", pointNeighbours[i].X, pointNeighbours[i].Y);
                    uselessList.Add(pointNeighbours[i]);
                }
            }

            return new List<GameBoardPoint>[] { positiveList, negativeList, neutralList, uselessList };
        }

        /// <summary>
        /// Which neighbor rows are used depends on column parity. For (2,5) the neighbors are
        /// (1,4),(1,5),(2,4),(2,6),(3,4),(3,5); for (3,5) they are
        /// (2,5),(2,6),(3,4),(3,6),(4,5),(4,6). A negative odd X gives a remainder of -1, so it is
        /// also treated as odd.
        /// </summary>
        private GameBoardPoint[] GetPointNeighbours (GameBoardPoint point)
        {
            GameBoardPoint[] pointNeighbours = new GameBoardPoint[6];

            int firstBonus = (point.X % 2 == 0) ? 0 : 1;
            pointNeighbours[0] = new GameBoardPoint(point.X - 1, point.Y - 1 + firstBonus);
            pointNeighbours[1] = new GameBoardPoint(point.X - 1, point.Y     + firstBonus);
            pointNeighbours[2] = new GameBoardPoint(point.X    , point.Y - 1);
            pointNeighbours[3] = new GameBoardPoint(point.X    , point.Y + 1);
            pointNeighbours[4] = new GameBoardPoint(point.X + 1, point.Y - 1 + firstBonus);
            pointNeighbours[5] = new GameBoardPoint(point.X + 1, point.Y     + firstBonus);

            return pointNeighbours;
        }

        /// <summary>
        /// The bounds are inclusive, so X equal to _xMax still counts as on the board.
        /// </summary>
        private bool IsPointOutOfBoard(GameBoardPoint point)
        {
            return (point.X < _xMin || point.X > _xMax || point.Y < _yMin || point.Y > _yMax);
        }

        // return random allowed of available color
        private Color GetRandomColor()
        {
            _logger.LogFormat(this, "==============GetRandomColor===============");

            string str = string.Empty;
            foreach (var item in _currentDomenNeigbourColors)
            {
                str = string.Format("{0} - <color={1}>{1}</color>", str, item);
            }
            _logger.LogFormat(this, " - Excluded: ({0})", str);

            str = string.Empty;
            foreach (var item in _usedColors)
            {
                str = string.Format("{0} - <color={1}>{1}</color>", str, item);
            }
            _logger.LogFormat(this, " - Used: ({0})", str);

            // Once every available color has been used, the rotation restarts. Likewise, if every
            // color already touches the cluster, the exclusion is dropped so that a choice
            // remains.
            if(_usedColors.Count >= _availableColors.Length)
            {
                _usedColors.Clear();
            }

            if(_currentDomenNeigbourColors.Count >= _availableColors.Length)
            {
                _currentDomenNeigbourColors.Clear();
            }

            // выбираем случайный из всех, потом переделываем
            Color returnedColor = _availableColors[Random.Range(0, _availableColors.Length)];

            // Available colors minus the neighbor colors. If this set ends up empty, the fully
            // random pick above stands.
            HashSet<Color> newAvaliable = new HashSet<Color>(_availableColors);

            // выбираем из доступных
            foreach (var item in _currentDomenNeigbourColors)
            {
                newAvaliable.Remove(item);
            }

            if (newAvaliable.Count > 0)
            {
                returnedColor = newAvaliable.ElementAt(Random.Range(0, newAvaliable.Count));
                // Removes the used colors one at a time and picks again while any remain, so where
                // possible the result avoids both neighbor and used colors. If a removal empties
                // the set, the previous pick stays. For example, with available R,Y,B,G, neighbor
                // R, and used Y,B,G enumerated in that order, the choices narrow to G, then G is
                // removed and G is returned even though it was used.
                foreach (var item in _usedColors)
                {
                    if (newAvaliable.Contains(item))
                    {
                        newAvaliable.Remove(item);
                    }
                    if (newAvaliable.Count > 0)
                    {
                        returnedColor = newAvaliable.ElementAt(Random.Range(0, newAvaliable.Count));
                    } 
                }
            }

            _logger.LogFormat(this, " Return <color={0}>{0}</color>", returnedColor);
            _logger.LogFormat(this, "=============================");
            
            if(!_usedColors.Contains(returnedColor))
            {
                _usedColors.Add(returnedColor);
            }

            return returnedColor;
        }

        /// <summary>
        /// Unity's integer Random.Range excludes the upper bound, so any index can be picked.
        /// Callers pass only non-empty lists.
        /// </summary>
        private GameBoardPoint GetRandomPoint(List<GameBoardPoint> pointsList)
        {
            return pointsList[Random.Range(0, pointsList.Count)];
        }
    }
}
