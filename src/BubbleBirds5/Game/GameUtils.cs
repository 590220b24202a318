/*
 * Keeps screen-derived board geometry and per-colour element counts, and runs hex-grid neighbour
 * queries, element placement and element removal against the shared GameBoardTable. Init starts
 * the InitUtils coroutine. That coroutine waits for the end of a frame, derives resolution, zoom,
 * cell spacing and screen bounds, resets the full-row and colour state, and then reports through
 * GameEventManager. InitRelativeUtils must run afterwards, because it combines those values with
 * the nest position. Every neighbour query ends in GetPositions, which steps through offset-hex
 * neighbours by row parity and hands each cell to one of two CheckEnvirons overloads.
 * AddGameElement and RemoveGameElement keep _availableColors in step with the board, and
 * GetRandomColor draws from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BubbleBirds5.Controller;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Level;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Birds = BubbleBirds5.Model.Game.Birds;
using Random = System.Random;
using Melteria.Logger.Logic.LogProvider;
using Melteria.Logger.Logic;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Most getters return fields that InitUtils fills, so they read zero until that coroutine has
    /// run. The colour methods index _availableColors, which needs both InitUtils and then
    /// ResetAvailableColors to have run first.
    /// </summary>
    public sealed class GameUtils : Singleton<GameUtils> 
    {
        /// <summary>
        /// Its world y position is the base for both launch bounds in ResetLaunchHeightRect.
        /// </summary>
        [SerializeField]
        private GameObject _nestObject;

        /// <summary>
        /// Its tk2dCamera component supplies the target and native resolutions and takes the zoom
        /// factor. It is the camera that board positions are projected through.
        /// </summary>
        [SerializeField]
        private Camera _screenCamera;
        public Camera PlayerCamera
        {
            get { return _playerCamera; }
        }

        public Camera ScreenCamera
        {
            get { return _screenCamera; }
        }

        [SerializeField]
        private Camera _playerCamera;

        /// <summary>
        /// Every element passed to SetDropParent becomes a child of this object, so its child count
        /// is what GetDropCount reports.
        /// </summary>
        [SerializeField] private GameObject _dropObject;

        private Vector2 _targetScreenRes;
        /// <summary>
        /// Both vectors are copied from Tk2DCamera in InitUtils. Width and height getters read from
        /// different ones of the two.
        /// </summary>
        private Vector2 _nativeScreenRes;
        private int _fullScreenHeight;
        /// <summary>
        /// Equals 1 / _zoomFactorX and converts target-resolution pixels into board units for every
        /// bound.
        /// </summary>
        private float _yScaleFactor;
        private float _playerScaleFactor;
        /// <summary>
        /// Caches the view's last top offset so RecalculateTopOffset recomputes _topBoundY only
        /// when that offset changes.
        /// </summary>
        private float _topOffset;
        private int _topBoundY;
        private int _visibleRows;
        private int _bottomBoundY;
        private int _leftBound;
        private int _rightBound;
        private float _zoomFactorX;
        private float _borderWidth;
        /// <summary>
        /// Horizontal board position of column 0 on an even row. PointToCoords adds whole cell
        /// widths to it for each column.
        /// </summary>
        private float _birdDx;
        /// <summary>
        /// Vertical distance between adjacent rows. Rows go downward, so row X sits at y = -X *
        /// _birdDy.
        /// </summary>
        private float _birdDy;

        /// <summary>
        /// Maps (int)Birds.Color to how many coloured elements of that colour are on the board.
        /// AddGameElement increments it and RemoveGameElement decrements it.
        /// </summary>
        private Dictionary<int, int> _availableColors;
        /// <summary>
        /// Index of a row tracked by UpdateFullRow: raised on additions and searched back toward
        /// row 0 on removals.
        /// </summary>
        private int _fullRow;
        private int _birdSpeed;
        /// <summary>
        /// Both launch bounds are nest y plus a constant offset, recomputed by
        /// ResetLaunchHeightRect.
        /// </summary>
        private int _minLaunchUpper;
        private int _minLaunchLower;
        /// <summary>
        /// Target-resolution pixels per screen-camera pixel. It scales the view's top and bottom
        /// offsets before they become bounds.
        /// </summary>
        private float _screenResizeFactor;
        private bool _levelRotate;

        private tk2dCamera _tk2DCamera;

        /// <summary>
        /// Vector2.zero marks the value as not yet computed, so GetGoalCenter fills it on first
        /// use.
        /// </summary>
        private Vector2 _goalCenter = Vector2.zero;

        public tk2dCamera Tk2DCamera
        {
            get
            { 
                // Looks up the component lazily and caches it. Unity's object truth test also
                // fails for a destroyed component, which triggers a fresh lookup.
                return _tk2DCamera ? _tk2DCamera : _tk2DCamera = _screenCamera.GetComponent<tk2dCamera>();
            }
        }

        /// <summary>
        /// A single generator serves GetRandomColor and every caller of GetRandomGenerator, so they
        /// all draw from one sequence.
        /// </summary>
        private readonly Random _rnd = new Random();
        
        private CustomLogProvider _logger;

        private ILogFilter  _logFilter;

        [ContextMenu("Refresh offset")]
        public override void Init()
        {
            // The logger and filter are set before anything else, because later steps and other
            // methods log through them.
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            _logFilter = PermanentSingleton<LoggerController>.Instance.LogFilter;
            
            base.Init();

            // The loading screen stays up until InitUtils hides it under the same "GameUtils" key.
            PermanentSingleton<LoadingController>.Instance.Show("GameUtils", "Init", true);

            // Geometry is not ready when Init returns. Callers must wait for
            // ReportInitUtilsInitiated.
            StartCoroutine(InitUtils());
        }

/// <summary>
/// Used for calculate bottom offset
/// </summary>
        public void RecalculateBottomOffset()
        {
            // Starts half the target height below centre, moves up by the view's bottom offset
            // converted to target pixels, then scales to board units. For example, target height
            // 2048, offset 100, resize factor 2 and y scale 0.5 give (-1024 + 200) * 0.5 = -412.
            _bottomBoundY = (int) ((0 - _targetScreenRes.y / 2 +
                Singleton<Controller.Game.GameViewController>.Instance.GetBottomOffset() * _screenResizeFactor) *
                _yScaleFactor);
        }

        public void ResetLaunchHeightRect()
        {
            _minLaunchUpper = (int)(_nestObject.transform.position.y + GameConsts.MinBlockSightHeight);
            _minLaunchLower = (int)(_nestObject.transform.position.y + GameConsts.MinLaunchHeight);
        }

        public void InitRelativeUtils()
        {
            // Launch bounds come first, because CalculateVisibleRowsCount subtracts
            // _minLaunchUpper.
            ResetLaunchHeightRect();
            CalculateVisibleRowsCount();
            
            GameEventManager.Instance.ReportAllUtilsInitiated();
        }

/// <summary>
/// Need for screen width\height ratio. Nessessary for conversation UI elements between widgets
/// </summary>
/// <value>The koef NGUI pixel to real pixel.</value>
        public static float KoefNguiPixelToRealPixel
        {
            get
            {
                // Height over width. A 1080x2400 screen gives 2.22, which is at least
                // standardRatio, so the result is 1280/1080 ≈ 1.185. A 1536x2048 screen gives
                // 1.33, so the result is 2276/2048 ≈ 1.111.
                var ratio = Screen.height / (Screen.width * 1f);
                var standardRatio = 1.7777778f;

                if (ratio >= standardRatio)
                {
                    return 1280f / Screen.width;
                }

                return 2276f / Screen.height;
            }
        }

        public Vector2 PointToCoords(GameBoardPoint point, bool isGlobal = false)
        {
            // Odd rows shift half a cell to the right. Math.Abs keeps that shift for negative
            // rows, because C# % keeps the sign, so -1 % 2 is -1. For example, point (1, 2) gives
            // x = CellWidth/2 + _birdDx + 2 * CellWidth and y = -_birdDy.
            var coordinate = new Vector2
            {
                x = GameConsts.CellWidth / 2 * Math.Abs(point.X % 2) + _birdDx + point.Y * 1f * GameConsts.CellWidth,
                y = -point.X * 1f * _birdDy
            };

            if (isGlobal)
            {
                // Without isGlobal the result is local to the board container, which is what
                // AddGameElement assigns as localPosition.
                coordinate = (Vector2) GameBoardManager.Instance.GetGameBoardContainer().transform.TransformPoint(coordinate);
            }

            return coordinate;
        }

        /// <summary>
        /// Returns the cells next to whatever occupies targetPosition. The colour argument passed
        /// on is ignored, because getColored is false, so this matches any occupied neighbour and
        /// may set its state.
        /// </summary>
        public List<GameBoardPoint> GetOccupiedPositions(GameBoardPoint targetPosition, ElementState newState = ElementState.Default, bool stateUpdate = false, int radius = 1)
        {
            // A null target gives null rather than an empty list, so callers must check for it.
            if (targetPosition == null)
            {
                return null;
            }

            if (Singleton<GameBoardTable>.Instance.IsRowAvailable(targetPosition.X))
            {
                var checkElement = Singleton<GameBoardTable>.Instance.GetBoardRow(targetPosition.X).GetElement(targetPosition.Y) as GameElementComplex;

                if (checkElement != null)
                {
                    var occupied = checkElement.GetSelfCoordinates().ToList();
                    var environs = new List<GameBoardPoint>();

                    var isV = checkElement.Type == ElementType.AnimalX7 || checkElement.Type == ElementType.BossX7;

                    for (int i = 0, occupiedCount = occupied.Count; i < occupiedCount; i++)
                    {
                        // For AnimalX7 and BossX7 the centre cell is skipped and only its
                        // surrounding cells are expanded.
                        if (isV && occupied.ElementAt(i).Equals(checkElement.Center))
                        {
                            continue;
                        }

                        var cellEnvirons = GetPositions(occupied.ElementAt(i), false, Birds.Color.Red, false, newState, stateUpdate, radius);

                        for (int j = 0, ceCount = cellEnvirons.Count; j < ceCount; j++)
                        {
                            // Keeps each neighbour once and drops the element's own cells, so a
                            // multi-cell element never lists itself as its own neighbour.
                            if (!environs.Contains(cellEnvirons.ElementAt(j)) &&
                                !occupied.Contains(cellEnvirons.ElementAt(j)))
                            {
                                environs.Add(cellEnvirons.ElementAt(j));
                            }
                        }
                    }

                    return environs;
                }
            }

            // Reached for a simple element, an empty cell or an unavailable row, and returns the
            // neighbours of that single cell.
            return GetPositions(targetPosition, false, Birds.Color.Red, false, newState, stateUpdate, radius);
        }

        public List<GameBoardPoint> GetMatchPositions(GameBoardPoint targetPosition, Birds.Color expectedColor)
        {
            // An Undefined colour or an empty target cell gives null, not an empty list.
            if (expectedColor == Birds.Color.Undefined || Singleton<GameBoardTable>.Instance.GetBoardRow(targetPosition.X).GetElement(targetPosition.Y) == null)
            {
                return null;
            }

            var checkElement = Singleton<GameBoardTable>.Instance.GetBoardRow(targetPosition.X).GetElement(targetPosition.Y) as GameElementComplex;

            if (checkElement != null)
            {
                var occupied = checkElement.GetSelfCoordinates().ToList();
                var environs = new List<GameBoardPoint>();

                var isV = checkElement.Type == ElementType.AnimalX7 || checkElement.Type == ElementType.BossX7;

                for (int i = 0, occupiedCount = occupied.Count; i < occupiedCount; i++)
                {
                    if (isV && occupied.ElementAt(i).Equals(checkElement.Center))
                    {
                        continue;
                    }

                    // Passes Matched with stateUpdate true, so each neighbour whose MatchColor
                    // equals expectedColor is marked Matched while it is collected.
                    var cellEnvirons = GetPositions(occupied.ElementAt(i), true, expectedColor, false, ElementState.Matched, true);

                    for (int j = 0, ceCount = cellEnvirons.Count; j < ceCount; j++)
                    {
                        if (!environs.Contains(cellEnvirons.ElementAt(j)) &&
                            !occupied.Contains(cellEnvirons.ElementAt(j)))
                        {
                            environs.Add(cellEnvirons.ElementAt(j));
                        }
                    }
                }

                return environs;
            }

            return GetPositions(targetPosition, true, expectedColor, false, ElementState.Matched, true);
        }

        /// <summary>
        /// Gathers every free cell next to the occupied cells of rows that sit, in world y, below
        /// the top bound. Empty slots of row 0 are added too on Normal levels.
        /// </summary>
        public List<GameBoardPoint> GetVisibleAvailablePostions()
        {
            var visibleFreePositions = new List<GameBoardPoint>();
            var processedElements = new List<GameBoardPoint>();

            var bottomRow = Singleton<GameBoardTable>.Instance.GetRowsCount() - 1;

            // Walks from the last row upward and stops at the first row whose world y reaches the
            // top bound, or after row 0.
            while (bottomRow > -1 && Singleton<GameBoardTable>.Instance.GetBoardRow(bottomRow).Y + Singleton<GameBoardManager>.Instance.GetGameBoardContainer().transform.position.y < GetTopBound())
            {
                var cellCount = Singleton<GameBoardTable>.Instance.GetBoardRow(bottomRow).GetWholeRow().Count;

                for (var i = 0; i < cellCount; i++)
                {
                    if (Singleton<GameBoardTable>.Instance.GetBoardRow(bottomRow).GetWholeRow()[i] != null)
                    {
                        // Uses the element's Center, so a multi-cell element that appears in
                        // several slots is expanded only once.
                        var processedElement = Singleton<GameBoardTable>.Instance.GetBoardRow(bottomRow).GetWholeRow()[i].Center;

                        if (!processedElements.Contains(processedElement))
                        {
                            processedElements.Add(processedElement);

                            // UnionLists with Default appends new points only and changes no
                            // element state.
                            visibleFreePositions = UnionLists(visibleFreePositions,
                                                               GetFreePositions(Singleton<GameBoardTable>.Instance
                                                                   .GetBoardRow(bottomRow).GetWholeRow()[i].Center),
                                                               ElementState.Default);
                        }
                    }
                    else if (bottomRow == 0 && PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal)
                    {
                        var newPosition = new GameBoardPoint(0, i);

                        if (!visibleFreePositions.Contains(newPosition))
                        {
                            visibleFreePositions.Add(newPosition);
                        }
                    }
                }

                bottomRow--;
            }

            return visibleFreePositions;
        }

        public GameBoardPoint GetNearestPoint(Vector2 bulletPosition, GameBoardPoint hitPoint)
        {
            // Only free cells are candidates. Any candidate farther than five cell widths from the
            // bullet is ignored, and null comes back when none is nearer.
            var freeArounds = GetFreePositions(hitPoint);
            float minDistance = GameConsts.CellWidth * 5;
            GameBoardPoint target = null;

            for (int i = 0, freeAroundsCount = freeArounds.Count; i < freeAroundsCount; i++)
            {
                // Compares world positions, because bulletPosition is in world space and
                // PointToCoords is called with isGlobal.
                if (Vector2.Distance(PointToCoords(freeArounds.ElementAt(i), true), bulletPosition) < minDistance)
                {
                    minDistance = Vector2.Distance(PointToCoords(freeArounds.ElementAt(i), true), bulletPosition);
                    target = freeArounds.ElementAt(i);
                }
            }

            return target;
        }

        public void ResetAvailableColors()
        {
            // Every enum value, Undefined included, gets a zero entry. Existing keys are reset in
            // place, so the same dictionary is reused.
            foreach (var colorType in Enum.GetValues(typeof(Birds.Color)))
            {
                if (_availableColors.ContainsKey((int) colorType))
                {
                    _availableColors[(int) colorType] = 0;
                }
                else
                {
                    _availableColors.Add((int) colorType, 0);
                }
            }
        }

        public void SetAvailableColor(Birds.Color color, int addition = 1)
        {
            // Undefined changes no count but still reaches the logging block below.
            if (color != Birds.Color.Undefined)
            { 
                // A count is never driven below zero; an underflow is only logged.
                if (_availableColors[(int)color] + addition >= 0)
                {
                    _availableColors[(int) color] += addition;
                }
                else
                {
                    _logger .LogFormat(this, "<color=red>{0} {1} - {2} = {3}</color>", color, 
                                        _availableColors[(int) color], addition, _availableColors[(int) color] + addition);
                }
            }

            // Builds a log line listing only the colours whose count is positive.
            if (_logFilter.CanSendLog(this))
            {
                var sb = new StringBuilder();
                var empty = false; 

                foreach(var pair in _availableColors) 
                {
                    if (pair.Value > 0)
                    {
                        sb.Append(string.Format("{0}{1} = {2}", !empty ? "; " : string.Empty, ((Birds.Color) pair.Key), pair.Value));
                    }
                    empty = true;
                }

                _logger.LogFormat(this, "<color=orange>{0}</color>", sb.ToString());
            }
        }

        public int GetRandomColor(int excludeColor = -1, bool allColors = false)
        {
            // With allColors every key is a candidate, zero counts included. Otherwise only
            // colours present on the board are.
            var availableColors = allColors ? _availableColors.ToList() : new List<KeyValuePair<int, int>>(_availableColors.Where(x => x.Value > 0));

            if (availableColors.Count > 0)
            {
                var randomValue = availableColors[_rnd.Next(0, availableColors.Count)];

                var result = randomValue.Key;

                // excludeColor is honoured only when there are at least two candidates. With a
                // single candidate that colour is returned even if excluded.
                if (availableColors.Count > 1)
                {
                    while (result == excludeColor)
                    {
                        result = availableColors[_rnd.Next(0, availableColors.Count)].Key;
                    }
                }

                return result;
            }

            _logger.LogFormat(this, "No available colors!");

            // With no colour on the board, the fallback picks a value from 0 to 5 and counts it as
            // present, so the next call finds a candidate.
            var resultColor = _rnd.Next(6);

            SetAvailableColor((Birds.Color) resultColor);

            return resultColor;
        }

        public bool IsColorAvailable(Birds.Color birdColor)
        {
            // The dictionary indexer needs the key, which ResetAvailableColors supplies for every
            // enum value.
            return _availableColors[(int) birdColor] > 0;
        }

        public int GetAvailableColorsCount()
        {
            var counter = 0;

            // Only keys 0 to 5 are counted, whatever other keys the dictionary holds.
            for (var i = 0; i < 6; i++)
            {
                if (_availableColors[i] > 0)
                {
                    counter++;
                }
            }

            return counter;
        }

        public void UpdateFullRow(int newRow, bool addition)
        {
            // An addition can only raise the value, for example from 3 to 5 when row 5 gains an
            // element.
            if (addition)
            {
                if (_fullRow < newRow)
                {
                    _fullRow = newRow;
                }

                return;
            }

            // A removal at or above the tracked row searches toward row 0 for the nearest row
            // whose ElementCount equals RowLength, and settles on 0 if none is full. For example,
            // with _fullRow 5 and a removal in row 3, it checks row 2 and then row 1. If row 1 is
            // full, _fullRow becomes 1. A removal below the tracked row changes nothing.
            if (_fullRow >= newRow)
            {
                if (newRow > 0)
                {
                    var targetRow = newRow;

                    while (targetRow > 0)
                    {
                        targetRow--;

                        if (Singleton<GameBoardTable>.Instance.GetBoardRow(targetRow).ElementCount ==
                            GameConsts.RowLength || targetRow == 0)
                        {
                            _fullRow = targetRow;
                            break;
                        }
                    }
                }
                else
                {
                    _fullRow = newRow;
                }
            }
        }

        /// <summary>
        /// Places an element on the board at its Center. The footprint spans are computed first and
        /// checked against the row bounds on Normal levels only. Missing rows are created, and
        /// every footprint cell must be empty. The element is then parented to the board,
        /// positioned and registered in each cell. Null means nothing was placed.
        /// </summary>
        public GameElementBase AddGameElement(GameElementBase elementReference, ElementType type)
        {
            if (elementReference.Center == null)
            {
                return null;
            }

            var isSimple = elementReference as GameElementComplex == null;

            var minRow = elementReference.Center.X;
            var maxRow = elementReference.Center.X;
            var minColumn = elementReference.Center.Y;
            var maxColumn = elementReference.Center.Y;

            if (!isSimple)
            {
                // AnimalX3 covers its centre row and the row below it. It extends one column left
                // on even rows and one column right on odd rows.
                if (type == ElementType.AnimalX3)
                {
                    maxRow++;

                    if (elementReference.Center.X % 2 == 0)
                    {
                        minColumn--;
                    }
                    else
                    {
                        maxColumn++;
                    }
                }
                else if (type == ElementType.AnimalX7 || type == ElementType.BossX7)
                {
                    minRow--;
                    maxRow++;
                    minColumn--;
                    maxColumn++;
                }
            }

            if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal)
            {
                if (maxColumn >= GameConsts.RowLength || minColumn < 0)
                {
                    _logger.LogErrorFormat(this, "GameBoardManager: AddElement {0} is out of row; ({1}, {2})", type, minColumn, maxColumn);
                    return null;
                }
            }

            // Creates any rows in the span before the occupancy checks read them.
            Singleton<GameBoardTable>.Instance.AddMissedRows(minRow, maxRow);

            if (isSimple)
            {
                if (Singleton<GameBoardTable>.Instance.GetBoardRow(elementReference.Center.X).GetElement(elementReference.Center.Y) != null)
                {
                    _logger.LogErrorFormat(this, "GameBoardManager: AddElement [{0}, {1}] is already occupied", elementReference.Center.X, elementReference.Center.Y);
                    return null;
                }
            }
            else
            {
                // For a complex element, occupancy is checked only when the row at maxRow exists.
                if (Singleton<GameBoardTable>.Instance.GetBoardRow(maxRow) != null)
                {
                    var isOccupied = (from point in ((GameElementComplex) elementReference).GetSelfCoordinates()
                        where
                            Singleton<GameBoardTable>.Instance.GetBoardRow(point.X).GetElement(point.Y) != null
                        select point).Any();

                    if (isOccupied)
                    {
                        _logger.LogErrorFormat(this, "GameBoardManager: AddElement [{0}, {1}] is already occupied", elementReference.Center.X, elementReference.Center.Y);
                        return null;
                    }
                }
            }

            elementReference.gameObject.transform.parent = GameBoardManager.Instance.GetGameBoardContainer().transform;
            elementReference.gameObject.transform.localPosition = PointToCoords(elementReference.Center);

            if (isSimple)
            {
                // Only simple coloured elements add to the colour counts here.
                var birdColored = elementReference as GameElementColored; 

                if (birdColored != null)
                {
                    SetAvailableColor(birdColored.Color);
                }
                    
                Singleton<GameBoardTable>.Instance.GetBoardRow(elementReference.Center.X).AddElement(elementReference.Center.Y, elementReference);      
            }
            else
            {
                // The same element reference is stored in each of its cells, so GetElement on any
                // of them returns the whole element.
                for (int i = 0, substrateCount = ((GameElementComplex) elementReference).GetSelfCoordinates().Count(); i < substrateCount; i++)
                {
                    Singleton<GameBoardTable>.Instance.GetBoardRow(((GameElementComplex) elementReference).GetSelfCoordinates().ElementAt(i).X).AddElement(
                        ((GameElementComplex) elementReference).GetSelfCoordinates().ElementAt(i).Y, elementReference);
                }
            }

            // Appends the centre coordinates to the object's name.
            elementReference.gameObject.name = string.Format("{0} {1}, {2}", elementReference.gameObject.name, 
                elementReference.Center.X, elementReference.Center.Y);

            return elementReference;
        }

        public void RemoveGameElement(GameBoardPoint center, float delayRemoveObject = -1.0f)
        {
            // Removes the board element first, then removes the point from the chain controller's
            // chains.
            RemoveGameElement(GetElementByCoordinates(center), true, delayRemoveObject);
            GameBoardManager.Instance.GetChainController().ChainUtils.RemoveElementFromChains(center);
        }

        public void RemoveGameElement(GameElementBase callbackObject, bool destroyObject, float delayRemoveObject = -1.0f)
        {
            var birdColored = callbackObject as GameElementColored; 

            if (birdColored != null)
            {
                // Every coloured element decrements its colour count, simple or complex, mirroring
                // the increment in AddGameElement.
                SetAvailableColor(birdColored.Color, -1);
            }

            var element = callbackObject as GameElementComplex;

            if (element != null)
            {
                for (int i = 0, substrateCount = (element.GetSelfCoordinates()).Count(); i < substrateCount; i++)
                {
                    Singleton<GameBoardTable>.Instance.GetBoardRow(element.GetSelfCoordinates().ElementAt(i).X).RemoveElement(element.GetSelfCoordinates().ElementAt(i).Y);
                }
            }
            else
            {
                var boardRow = Singleton<GameBoardTable>.Instance.GetBoardRow(callbackObject.Center.X);

                if (boardRow != null)
                {
                    var bird = callbackObject as GameElementColored; 

                    if (bird != null)
                    {
                        // Coloured elements pass their colour along with the column to the row's
                        // removal.
                        boardRow.RemoveElement(bird.Center.Y, bird.Color);
                    }
                    else
                    {
                        boardRow.RemoveElement(callbackObject.Center.Y);
                    }
                }
            }

            if (destroyObject)
            {
                // A delay of zero or more requests a delayed return to the pool. The default of -1
                // returns it at once.
                GameObjectPool.Instance.ReturnToPool(callbackObject, delayRemoveObject >= 0f, delayRemoveObject);
            }
        }

        public int GetFullRow()
        {
            return _fullRow;
        }

        public float GetBirdDy()
        {
            return _birdDy;
        }

        public Vector2 GetCameraResolution(bool target)
        {
            return target ? _targetScreenRes : _nativeScreenRes;
        }

        /// <summary>
        /// Takes a position seen by the player camera (the interface) through the screen to the
        /// same spot in the world of the screen camera, where the board lives.
        /// </summary>
        public Vector3 GetPositionByWorldCamera(Vector3 position)
        {
            return _screenCamera.ScreenToWorldPoint(_playerCamera.WorldToScreenPoint(position));
        }

        public int GetScreenWidth()
        {
            return (int) _nativeScreenRes.x;
        }

        public int GetScreenHeight()
        {
            return (int) _targetScreenRes.y;
        }

        public int GetFullScreenHeight()
        {
            return _fullScreenHeight;
        }

        public float GetPlayerScaleFactor()
        {
            return _playerScaleFactor;
        }

        public void SetPlayerScaleFactor(float factor)
        {
            _playerScaleFactor = factor;
        }

        public int GetTopBound()
        {
            // Recomputes from the view's current top offset on each call, so a change in that
            // offset shows up here.
            RecalculateTopOffset();
            return _topBoundY;
        }

        public int GetBottomBound()
        {
            return _bottomBoundY;
        }

        public int GetLeftBound()
        {
            return _leftBound;
        }

        public int GetRightBound()
        {
            return _rightBound;
        }

        public float GetBorderWidth()
        {
            return _borderWidth;
        }

        public int GetLaunchBoundUpper()
        {
            return _minLaunchUpper;
        }

        public int GetLaunchBoundLower()
        {
            return _minLaunchLower;
        }

        public Vector3 GetGoalCenter()
        {
            if (_goalCenter == Vector2.zero)
            {
                // GetPoint(0) is the ray's origin, the screen point projected onto the camera's
                // near plane.
                _goalCenter = _screenCamera.ScreenPointToRay(Singleton<Controller.Game.GameViewController>.Instance.GetGoalCenter()).GetPoint(0);
            }

            return _goalCenter;
        }

        public Random GetRandomGenerator()
        {
            return _rnd;
        }

        public GameElementBase GetElementByCoordinates(GameBoardPoint center)
        {
            if (center != null && Singleton<GameBoardTable>.Instance.GetBoardRow(center.X) != null)
            {
                // GetElement can throw for an invalid position. The error is logged, with a
                // negative row logged as an info message instead, and null is returned.
                try
                {
                    return Singleton<GameBoardTable>.Instance.GetBoardRow(center.X).GetElement(center.Y);
                }
                catch (Exception e)
                {
                    if (center.X >= 0)
                    {
                        _logger.LogErrorFormat(this, "GetElementByCoordinates cant get element {0}, {1}! {2}", center.X, center.Y, e.Message);
                    }
                    else
                    {
                        _logger.LogFormat(this, "GetElementByCoordinates cant get element {0}, {1}, possible ceiling hit? {2}", center.X, center.Y, e);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the new points of list2 to list1 in place and returns list1. For a non-Default
        /// state, each newly added point's element is raised to that state if lower, and never
        /// lowered. That element must exist at the point.
        /// </summary>
        public List<GameBoardPoint> UnionLists(List<GameBoardPoint> list1, List<GameBoardPoint> list2, ElementState state = ElementState.Default)
        {
            if (list2 != null)
            {
                var useState = state != ElementState.Default;

                for (int i = 0, listOneCount = list2.Count; i < listOneCount; i++)
                {
                    if (!list1.Contains(list2.ElementAt(i)))
                    {
                        list1.Add(list2.ElementAt(i));

                        if (useState)
                        {
                            var currentElement = Singleton<GameBoardTable>.Instance.GetBoardRow(list2.ElementAt(i).X).GetElement(list2.ElementAt(i).Y); 

                            if (currentElement.State < state)
                            {
                                currentElement.State = state;
                            }
                        }
                    }
                }
            }

            return list1;
        }

        public void SetDropParent(GameObject targetObj, float z = 0.0f)
        {
            // Includes inactive children, so the whole hierarchy moves to the drop layer.
            var transforms = targetObj.GetComponentsInChildren<Transform>(true);

            for (int i = 0, t_Length = transforms.Length; i < t_Length; i++)
            {
                transforms[i].gameObject.layer = GameConsts.DropLayer;
            }

            // Assigning parent keeps the world position. Its new local x and y are kept, and only
            // local z is replaced.
            targetObj.transform.parent = _dropObject.transform;
            targetObj.transform.localPosition = new Vector3(targetObj.transform.localPosition.x, 
                targetObj.transform.localPosition.y, z);

            if (targetObj.GetComponent<Rigidbody2D>() != null)
            {
                // Switches falling bodies to continuous collision. A CollisionHelper is added at
                // most once, and only when a CircleCollider2D is present.
                targetObj.GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

                if (targetObj.GetComponent<CollisionHelper>() == null && 
                    targetObj.GetComponent<CircleCollider2D>() != null)
                {
                    var helper = targetObj.gameObject.AddComponent<CollisionHelper>();

                    // The mask has the bits for both the pool layer and the wall layer.
                    helper.Init((1 << GameConsts.PoolLayer | 1 << GameConsts.WallLayer));
                    helper.StartHelper();
                }
            }
        }

        public void SetDropParent(GameElementBase targetObj)
        {
            var transforms = targetObj.GetComponentsInChildren<Transform>(true);

            for (int i = 0, t_Length = transforms.Length; i < t_Length; i++)
            {
                transforms[i].gameObject.layer = GameConsts.DropLayer;
            }

            targetObj.transform.parent = _dropObject.transform;
            targetObj.transform.localPosition = new Vector3(targetObj.transform.localPosition.x, 
                targetObj.transform.localPosition.y, 0.0f);

            // On Rotate levels a dropped rotation block has its rotation disabled.
            if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
            {
                var rotateBlockElement = targetObj.GetComponent<BirdRotateBlock>();

                if (rotateBlockElement != null)
                {
                    rotateBlockElement.DisableRotationBlock();
                }
            }

            if (targetObj.GetComponent<Rigidbody2D>() != null)
            {
                targetObj.GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

                if (targetObj.GetComponent<CollisionHelper>() == null && 
                    targetObj.GetComponent<CircleCollider2D>() != null)
                {
                    var helper = targetObj.gameObject.AddComponent<CollisionHelper>();

                    helper.Init((1 << GameConsts.PoolLayer | 1 << GameConsts.WallLayer));
                    helper.StartHelper();
                }
            }
        }

        public int GetDropCount()
        {
            return _dropObject.transform.childCount;
        }

        public int GetBirdSpeed()
        {
            return _birdSpeed;
        }

        public bool IsLevelRotate()
        {
            return _levelRotate;
        }

        public void SetLevelRotate(bool rotate)
        {
            _levelRotate = rotate;
        }

        public int GetVisibleRowsCount()
        {
            return _visibleRows;
        }

        public float GetMainCAmeraZoomFactor()
        {
            // Ratio of the target width to the native width.
            var res = Tk2DCamera.TargetResolution;

            return res.x / Tk2DCamera.NativeResolution.x;
        }

        IEnumerator InitUtils()
        {
            // The values below are read only after the current frame ends, not during Init's call.
            yield return new WaitForEndOfFrame();

            // common calculations
            _borderWidth = 0f;
            _targetScreenRes = Tk2DCamera.TargetResolution;
            _nativeScreenRes = Tk2DCamera.NativeResolution;

            // For example, target height 2048 on a camera 1024 pixels high gives 2.
            _screenResizeFactor = _targetScreenRes.y / _screenCamera.pixelHeight;

            float targetScreenWidth = _targetScreenRes.x;

            // Height over width, clamped from below to 1.6777778.
            var aspectRatio = Math.Max(Screen.height / (Screen.width * 1f), 1.6777778f);

            // if the ratio differs from the target one, borders are needed
            if (Math.Abs(_targetScreenRes.y/_targetScreenRes.x - aspectRatio) > GameConsts.FloatTolerance)
            {
                // Borders fill the width that the actual aspect cannot show. For example, a
                // 1536x2048 target with an aspect of 2.0 gives (1536 - 1024) / 2 = 256 per side,
                // which leaves a width of 1024.
                _borderWidth = (_targetScreenRes.x - 1 / aspectRatio * _targetScreenRes.y) / 2;
                
                targetScreenWidth -= _borderWidth * 2;
            }
            
            // The usable width over the native width. The camera takes this as its zoom.
            _zoomFactorX = targetScreenWidth / _nativeScreenRes.x;
            Tk2DCamera.ZoomFactor = _zoomFactorX;

            // Centres the rows. With CellWidth 60 and RowLength 10 this gives -(60 * 9.5) / 2 =
            // -285. Even rows then span -285 to 255, and odd rows, shifted by 30, span -255 to
            // 285.
            _birdDx  =  -1 * (GameConsts.CellWidth * (GameConsts.RowLength - .5f) / 2);
            // The row spacing for packed hex cells, sqrt(3)/2 of a cell width, which is about
            // 51.96 for a width of 60.
            _birdDy  = (Mathf.Sqrt(3) * GameConsts.CellWidth) / 2;	

            _yScaleFactor = 1 / _zoomFactorX;
            _fullScreenHeight = (int) (Tk2DCamera.TargetResolution.y * _yScaleFactor);

            // No stored offset matches the view's, so the top bound is computed here even when the
            // view's top offset is 0.
            _topOffset = float.MaxValue;
            // Both bounds need _screenResizeFactor and _yScaleFactor, which are set above.
            RecalculateTopOffset();
            RecalculateBottomOffset();

            // bounds in game coordinate by left side and right side
            _leftBound = (int) ((-1) * _targetScreenRes.x / 2 * _yScaleFactor);
            _rightBound = (int) (_targetScreenRes.x / 2 * _yScaleFactor);

            _fullRow = 0;

            // A new empty map. Every colour count is gone until ResetAvailableColors adds the keys
            // that the indexers need.
            _availableColors = new Dictionary<int, int>();

            // Half the native height scaled by 1.3, truncated to an integer.
            _birdSpeed = (int) (_nativeScreenRes.y / 2 * 1.3f);

            PermanentSingleton<LoadingController>.Instance.Hide("GameUtils", "InitUtils");

            GameEventManager.Instance.ReportInitUtilsInitiated();
        }

        private List<GameBoardPoint> GetFreePositions(GameBoardPoint targetPosition)
        {
            // Row -1 lies above the board, and its free neighbours are returned without checking
            // any element there.
            if (targetPosition.X == -1)
            {
                return GetPositions(targetPosition, false, Birds.Color.Red, true, ElementState.Default, false);
            }

            // An empty target cell gives null, so callers that read Count need an occupied cell.
            if (Singleton<GameBoardTable>.Instance.GetBoardRow(targetPosition.X).GetElement(targetPosition.Y) == null)
            {
                return null;
            }

            var checkElement = Singleton<GameBoardTable>.Instance.GetBoardRow(targetPosition.X).GetElement(targetPosition.Y) as
                GameElementComplex;

            if (checkElement != null)
            {
                var occupied = checkElement.GetSelfCoordinates().ToList();
                var environs = new List<GameBoardPoint>();

                var isV = checkElement.Type == ElementType.AnimalX7 || checkElement.Type == ElementType.BossX7;

                for (int i = 0, occupiedCount = occupied.Count; i < occupiedCount; i++)
                {
                    if (isV && occupied.ElementAt(i).Equals(checkElement.Center))
                    {
                        continue;
                    }

                    // Passes true for freePositions, which collects empty or missing cells around
                    // each footprint cell.
                    var cellEnvirons = GetPositions(occupied.ElementAt(i), false, Birds.Color.Red, true, ElementState.Default, false);

                    for (int j = 0, ceCount = cellEnvirons.Count; j < ceCount; j++)
                    {
                        if (!environs.Contains(cellEnvirons.ElementAt(j)) &&
                            !occupied.Contains(cellEnvirons.ElementAt(j)))
                        {
                            environs.Add(cellEnvirons.ElementAt(j));
                        }
                    }
                }

                return environs;
            }
                
            return GetPositions(targetPosition, false, Birds.Color.Red, true, ElementState.Default, false);
        }

        /// <summary>
        /// Visits the six hex neighbours of targetPosition, plus a second ring of twelve cells when
        /// radius is 2. Each cell goes to one CheckEnvirons overload, chosen by getColored. Rows
        /// above are visited only when X &gt; 0 or on Rotate levels.
        /// </summary>
        private List<GameBoardPoint> GetPositions(GameBoardPoint targetPosition, bool getColored, Birds.Color expectedColor, bool freePositions, ElementState newState, bool stateUpdate, int radius = 1)
        {
            var result = new List<GameBoardPoint>();

            // Row parity sets the column offset for adjacent rows. At (2, 3), an even row, the
            // rows above and below are checked at columns 2 and 3. At (3, 3) they are checked at
            // columns 3 and 4. This matches the half-cell shift of odd rows in PointToCoords.
            var br = targetPosition.X % 2 == 0 ? 0 : 1;

            if (radius == 2)
            {
                if (targetPosition.X > 0 || PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
                {
                    if (getColored)
                    {
                        CheckEnvirons(targetPosition.X - 2, targetPosition.Y - 1, result, expectedColor, newState, stateUpdate);
                        CheckEnvirons(targetPosition.X - 2, targetPosition.Y, result, expectedColor, newState, stateUpdate);
                        CheckEnvirons(targetPosition.X - 2, targetPosition.Y + 1, result, expectedColor, newState, stateUpdate);
                    }
                    else
                    {
                        CheckEnvirons(targetPosition.X - 2, targetPosition.Y - 1, result, freePositions, newState, stateUpdate);
                        CheckEnvirons(targetPosition.X - 2, targetPosition.Y, result, freePositions, newState, stateUpdate);
                        CheckEnvirons(targetPosition.X - 2, targetPosition.Y + 1, result, freePositions, newState, stateUpdate);
                    }
                }

                if (targetPosition.X > 0 || PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
                {
                    if (getColored)
                    {
                        CheckEnvirons(targetPosition.X - 1, targetPosition.Y - 2 + br, result, expectedColor, newState, stateUpdate);
                        CheckEnvirons(targetPosition.X - 1, targetPosition.Y + 1 + br, result, expectedColor, newState, stateUpdate);
                    }
                    else
                    {
                        CheckEnvirons(targetPosition.X - 1, targetPosition.Y - 2 + br, result, freePositions, newState, stateUpdate);
                        CheckEnvirons(targetPosition.X - 1, targetPosition.Y + 1 + br, result, freePositions, newState, stateUpdate);
                    }
                }

                if (getColored)
                {
                    CheckEnvirons(targetPosition.X, targetPosition.Y - 2, result, expectedColor, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X, targetPosition.Y + 2, result, expectedColor, newState, stateUpdate);
                }
                else
                {
                    CheckEnvirons(targetPosition.X, targetPosition.Y - 2, result, freePositions, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X, targetPosition.Y + 2, result, freePositions, newState, stateUpdate);
                }

                if (getColored)
                {
                    CheckEnvirons(targetPosition.X + 1, targetPosition.Y - 2 + br, result, expectedColor, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X + 1, targetPosition.Y + 1 + br, result, expectedColor, newState, stateUpdate);
                }
                else
                {
                    CheckEnvirons(targetPosition.X + 1, targetPosition.Y - 2 + br, result, freePositions, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X + 1, targetPosition.Y + 1 + br, result, freePositions, newState, stateUpdate);
                }

                if (getColored)
                {
                    CheckEnvirons(targetPosition.X + 2, targetPosition.Y - 1, result, expectedColor, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X + 2, targetPosition.Y, result, expectedColor, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X + 2, targetPosition.Y + 1, result, expectedColor, newState, stateUpdate);
                }
                else
                {
                    CheckEnvirons(targetPosition.X + 2, targetPosition.Y - 1, result, freePositions, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X + 2, targetPosition.Y, result, freePositions, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X + 2, targetPosition.Y + 1, result, freePositions, newState, stateUpdate);
                }
            }

            if (targetPosition.X > 0 || PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
            {
                if (getColored)
                {
                    CheckEnvirons(targetPosition.X - 1, targetPosition.Y - 1 + br, result, expectedColor, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X - 1, targetPosition.Y + 0 + br, result, expectedColor, newState, stateUpdate);
                }
                else
                {
                    CheckEnvirons(targetPosition.X - 1, targetPosition.Y - 1 + br, result, freePositions, newState, stateUpdate);
                    CheckEnvirons(targetPosition.X - 1, targetPosition.Y + 0 + br, result, freePositions, newState, stateUpdate);
                }
            }

            if (getColored)
            {
                CheckEnvirons(targetPosition.X, targetPosition.Y - 1, result, expectedColor, newState, stateUpdate);
                CheckEnvirons(targetPosition.X, targetPosition.Y + 1, result, expectedColor, newState, stateUpdate);
            }
            else
            {
                CheckEnvirons(targetPosition.X, targetPosition.Y - 1, result, freePositions, newState, stateUpdate);
                CheckEnvirons(targetPosition.X, targetPosition.Y + 1, result, freePositions, newState, stateUpdate);
            }

            if (getColored)
            {
                CheckEnvirons(targetPosition.X + 1, targetPosition.Y - 1 + br, result, expectedColor, newState, stateUpdate);
                CheckEnvirons(targetPosition.X + 1, targetPosition.Y + 0 + br, result, expectedColor, newState, stateUpdate);
            }
            else
            {
                CheckEnvirons(targetPosition.X + 1, targetPosition.Y - 1 + br, result, freePositions, newState, stateUpdate);
                CheckEnvirons(targetPosition.X + 1, targetPosition.Y + 0 + br, result, freePositions, newState, stateUpdate);
            }

            return result;
        }

        private void CheckEnvirons(int row, int column, List<GameBoardPoint> result, Birds.Color color, ElementState newState, bool stateUpdate)
        {
            // Adds a cell's element centre when its colour equals color, the centre is not yet
            // listed, and newState is not below the element's state. Columns are range-checked
            // only on Normal levels.
            if (Singleton<GameBoardTable>.Instance.IsRowAvailable(row))
            {
                if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal && column > -1 && column < GameConsts.RowLength 
                    || PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
                {
                    var birdElement = Singleton<GameBoardTable>.Instance.GetBoardRow(row).GetElement(column);

                    if (birdElement == null)
                    {
                        return;
                    }

                    var birdColor = Birds.Color.Undefined;

                    var birdColoredElement = birdElement as GameElementColored;

                    if(birdColoredElement != null)
                    {
                        // Matched lookups compare MatchColor, and all other lookups compare Color.
                        // Non-coloured elements stay Undefined and so never match a real colour.
                        birdColor = newState == ElementState.Matched ? 
                            ((GameElementColored)birdElement).MatchColor : 
                            ((GameElementColored)birdElement).Color;
                    }

                    // The state test keeps an element that is already in a higher state from being
                    // collected, or written back, at a lower one.
                    if (birdColor == color && !result.Contains(birdElement.Center) && newState >= birdElement.State)
                    {
                        if (stateUpdate)
                        {
                            birdElement.State = newState;
                        }

                        result.Add(birdElement.Center);
                    }
                }
            }
        }

        private void CheckEnvirons(int row, int column, List<GameBoardPoint> result, bool getNull, ElementState newState, bool stateUpdate)
        {
            // In free mode, rows adjacent to the board also qualify and a missing or empty cell is
            // added as a new point. Otherwise the occupying element's Center is added, so a
            // multi-cell element is listed once.
            var isRowAvailable = getNull ? Singleton<GameBoardTable>.Instance.IsRowAjacentBoard(row) : Singleton<GameBoardTable>.Instance.IsRowAvailable(row);

            if (isRowAvailable)
            {
                if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal && column > -1 && column < GameConsts.RowLength
                    || PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
                {
                    if (!getNull)
                    {
                        if (Singleton<GameBoardTable>.Instance.GetBoardRow(row) != null && Singleton<GameBoardTable>.Instance.GetBoardRow(row).GetElement(column) != null)
                        {
                            var birdElement = Singleton<GameBoardTable>.Instance.GetBoardRow(row).GetElement(column);

                            if (!result.Contains(birdElement.Center) && newState >= birdElement.State)
                            {
                                if (stateUpdate)
                                {
                                    birdElement.State = newState;
                                }

                                result.Add(birdElement.Center);
                            }
                        }
                    }
                    else
                    {
                        if (Singleton<GameBoardTable>.Instance.GetBoardRow(row) == null || Singleton<GameBoardTable>.Instance.GetBoardRow(row).GetElement(column) == null)
                        {
                            result.Add(new GameBoardPoint(row, column));
                        }
                    }
                }
            }
        }

        private void RecalculateTopOffset()
        {
            // Recomputes only when the view's offset differs by more than FloatTolerance.
            if (Math.Abs(_topOffset - Singleton<Controller.Game.GameViewController>.Instance.GetTopOffset()) >
                GameConsts.FloatTolerance)
            {
                _topOffset = Singleton<Controller.Game.GameViewController>.Instance.GetTopOffset();
                // Half the target height above centre, less the scaled offset, converted to board
                // units. For example, target height 2048, offset 150, resize factor 2 and y scale
                // 0.5 give (1024 - 300) * 0.5 = 362.
                _topBoundY = (int)((_targetScreenRes.y / 2 - _topOffset * _screenResizeFactor) * _yScaleFactor);
            }
        }

        private void CalculateVisibleRowsCount()
        {
            // The half-height in board units, less the launch upper bound and FreeRowsCount rows,
            // divided by the row spacing and rounded. For example, 1024 - (-600 + 2 * 50) = 1524,
            // and 1524 / 50 = 30.48, which rounds to 30.
            _visibleRows =
                (int)
                    Math.Round(
                        ((_targetScreenRes.y/(2*Tk2DCamera.ZoomFactor) - (_minLaunchUpper + (GameConsts.FreeRowsCount*_birdDy))) /
                         _birdDy));
               
        }
    }
}
