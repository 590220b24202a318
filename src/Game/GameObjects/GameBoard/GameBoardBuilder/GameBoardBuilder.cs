/*
 * Turns a loaded list of board cell descriptions into live game elements and keeps counters of
 * what is on the board. ProcessLoadedLevel stores the cells and settings, then GenerateLevel scans
 * every cell to collect the layout, the colors in use and candidate positions for obstacles. When
 * the settings ask for it, GenerateLevel moves ice birds, medics, clouds and sarcophagi to random
 * positions and recolors the board, then hands the result to BuildLevel. BuildLevel creates each
 * element through the element factory and GameUtils and finally runs the callback stored by Init,
 * so Init must be called before ProcessLoadedLevel. SpawnBird, AddSimpleBird and RemoveBird adjust
 * the shared counters during play, and Reset clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Game.Birds.Special;
using BubbleBirds5.Model.Game.Boss;
using BubbleBirds5.Model.Level;
using BubbleBirds5.View.Game;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Sarcophagus;
using Game.GameObjects.GameBoard.GameBoardGenerator;
using Game.GameObjects.GameBoard.GameBoardGenerator.Test;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using GameUtils = BubbleBirds5.Game.GameUtils;
using ElementType = BubbleBirds5.Game.ElementType;
using ElementTypeExtension = BubbleBirds5.Game.ElementTypeExtension;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using ITGameBoardGenerator = Game.GameObjects.GameBoard.GameBoardGenerator.IGameBoardGenerator;
using Random = UnityEngine.Random;

namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    public sealed class GameBoardBuilder : IGameBoardBuilder
    {
        /// <summary>
        /// Goes up when an element is created and registered with GameUtils (AddBoss counts its
        /// boss even if registration fails) and down on every RemoveBird call, even one with a null
        /// argument; UpdateBirdsCounter overwrites it directly.
        /// </summary>
        public int BirdsCounter { get; private set; }
        
        /// <summary>
        /// Created in Init; it is only asked for a color map when colors are mixed.
        /// </summary>
        private ITGameBoardGenerator _gameBoardGenerator;
        
        private CustomLogProvider _logger;

        /// <summary>
        /// Enumerated twice, once in GenerateLevel and again in BuildLevel, so it must yield the
        /// same cells in the same order both times; BuildLevel also edits the cells' Modifiers
        /// dictionaries in place.
        /// </summary>
        private IEnumerable<IGameBoardElement> _loadedLevel;

        /// <summary>
        /// DomainSize above zero turns on color mixing, MixObstacles turns on relocation of
        /// obstacles, and ColorsCount fixes the palette size while mixing.
        /// </summary>
        private BoardBuliderLevelSettings _levelSettings;

        /// <summary>
        /// Only LevelType.Rotate changes behaviour here: every created element then gets a
        /// BirdRotateBlock.
        /// </summary>
        private LevelType _currentLevelType;

        /// <summary>
        /// Assigned through SetGameBoardContainer and used only when a nest cell is built, so it
        /// must be set before a level with a nest is processed.
        /// </summary>
        private GameObject _gameBoardContainer;
        private GameObject _gameBoardCenter;

        /// <summary>
        /// Stays null until a nest cell has been built, because it is read from the container in
        /// that branch.
        /// </summary>
        private Rigidbody2D _containerRigidBody2D;

        private BubbleBirds5.Game.GameElementNest _centerGameElement;
        private BubbleBirds5.Game.GameElementBoss _bossReference;

        private Action _storedCallback;

        /// <summary>
        /// Counts cages, animals and bosses placed by BuildLevel; RemoveBird lowers it for those
        /// types and never lets it drop below zero.
        /// </summary>
        private int _itemCounter;
        private int _simpleBirdsCounter;

        /// <summary>
        /// Index offset that rotates the level palette in GetShiftedColor; it is not cleared by
        /// Reset, so GenerateLevel can compare against the previous value and pick a different one.
        /// </summary>
        private int _colorShiftRndId;

        /// <summary>
        /// True when DomainSize is above zero; then the color map comes from the generator instead
        /// of the colors stored in the cells.
        /// </summary>
        private bool _mixColors;

        public void Init(Action callback)
        {
            // The logger is needed by ProcessLoadedLevel and later methods, which is why Init has
            // to run first.
            _logger = CalveVel.Helpers.Singleton.PermanentSingleton<LoggerController>.Instance.Logger;
            _storedCallback = callback;
            // A new generator is created and initialized on every Init call, replacing any earlier
            // one.
            _gameBoardGenerator = new GameBoardGenerator.GameBoardGenerator();
            _gameBoardGenerator.Init();
        }

        public void ProcessLoadedLevel(IEnumerable<IGameBoardElement> loadedLevel, 
            BoardBuliderLevelSettings levelSettings, 
            LevelType currentLevelType)
        {
            // A null level only logs an error: nothing is built and the stored callback is not
            // invoked.
            if (loadedLevel == null)
            {
                _logger.LogError(this, "GameBoardManager LevelLoadedCallback ERROR! LevelLoadedCallback result == null");
                return;
            }
            
            _mixColors = levelSettings.DomainSize > 0;

            _loadedLevel = loadedLevel;
            _levelSettings = levelSettings;
            _currentLevelType = currentLevelType;
            // Only the item counter is cleared here; BirdsCounter and the simple bird counter keep
            // their values unless Reset or UpdateBirdsCounter is called first.
            _itemCounter = 0;
            
            _logger.LogFormat(this, "ProcessLoadedLevel, mixColors = {0}, domain = {1}, mixObstacles = {2}", _mixColors,levelSettings.DomainSize, levelSettings.MixObstacles);

            GenerateLevel();
        }

        public void SetGameBoardContainer(GameObject gameBoardContainer)
        {
            _gameBoardContainer = gameBoardContainer;
        }

        public Rigidbody2D GetContainerRigidbody()
        {
            return _containerRigidBody2D;
        }

        public int GetItemsCounter()
        {
            return _itemCounter;
        }

        public int GetSimpleBirdsCounter()
        {
            return _simpleBirdsCounter;
        }

        /// <summary>
        /// Places a normal colored bird at a point: it is created by the factory, initialized with
        /// the given modifiers, colored and registered with GameUtils.
        /// </summary>
        public void AddSimpleBird(GameBoardPoint point, Color birdColor, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            var birdElement = CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameElementFactory>.Instance.CreateElement(
                ElementType.BirdSimple) as BubbleBirds5.Game.GameElementColored;

            if (birdElement != null)
            {
                birdElement.Init(point, ElementType.BirdSimple, modifiers);
                birdElement.SetBirdColor(birdColor);

                // The counters only grow when GameUtils returns a registered element; a null
                // result leaves them unchanged.
                if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(birdElement,
                        ElementType.BirdSimple) != null)
                {
                    BirdsCounter++;
                    _simpleBirdsCounter++;
                }

                // Simple birds pass true to the rotate block, while every other element type built
                // here passes false.
                if (_currentLevelType == LevelType.Rotate)
                {
                    birdElement.gameObject.AddComponent<BubbleBirds5.Game.BirdRotateBlock>().Init(true);
                }
            }
        }

        /// <summary>
        /// elementParam means different things per type: a color for simple birds and medics, the
        /// second Init argument for zombies, and it is ignored for ice birds.
        /// </summary>
        public void SpawnBird(GameBoardPoint point, ElementType type, int elementParam, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            if (type == ElementType.BirdSimple)
            {
                var birdElement =
                    CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameElementFactory>.Instance.CreateElement(
                        ElementType.BirdSimple) as BubbleBirds5.Game.GameElementColored;

                if (birdElement != null)
                {
                    birdElement.Init(point, ElementType.BirdSimple, modifiers);
                    birdElement.SetBirdColor((Color) elementParam);

                    if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(birdElement,
                            ElementType.BirdSimple) != null)
                    {
                        BirdsCounter++;
                        _simpleBirdsCounter++;
                    }

                    // A simple bird plays the Spawn animation, while other animated types below
                    // play Respawn.
                    birdElement.StartAnim((int) BubbleBirds5.Game.BirdAnimations.Spawn);
                }
                else
                {
                    _logger.LogError(this,
                        $"Unable to spawn {(Color) elementParam} bird at {point.X}, {point.Y} with {modifiers.Count} modifiers");
                }
            }
            else
            {
                // Ice and zombie birds need their own Init overloads; every other type uses the
                // generic Init with the modifiers.
                var birdElement = CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameElementFactory>.Instance.CreateElement(type);

                if (type == ElementType.BirdZombie)
                {
                    (birdElement as BubbleBirds5.Game.GameElementZombie).Init(point, elementParam, true);
                }
                else if (type == ElementType.BirdIce)
                {
                    (birdElement as BubbleBirds5.Game.GameElementIce).Init(point, modifiers);
                }
                else
                {
                    birdElement.Init(point, type, modifiers);
                }

                // A spawned medic gets its color from elementParam and the fixed
                // GameConsts.MedicPower, unlike medics placed from level data in AddSimpleElement,
                // whose power comes from the cell.
                if (type == ElementType.BirdMedic)
                {
                    (birdElement as BubbleBirds5.Game.GameElementMedic).SetBirdColor((Color)elementParam);
                    (birdElement as BubbleBirds5.Game.GameElementMedic).SetPower(BubbleBirds5.Game.GameConsts.MedicPower);
                }

                if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(birdElement,
                        type) != null)
                {
                    // The rotate block and the counter increment both depend on successful
                    // registration with GameUtils.
                    if (_currentLevelType == LevelType.Rotate)
                    {
                        birdElement.gameObject.AddComponent<BubbleBirds5.Game.BirdRotateBlock>().Init(false);
                    }

                    BirdsCounter++;
                }

                // Only elements derived from GameElementAnimated can play the Respawn animation,
                // so others are left still.
                if (birdElement is BubbleBirds5.Game.GameElementAnimated)
                {
                    (birdElement as BubbleBirds5.Game.GameElementAnimated).StartAnim((int) BubbleBirds5.Game.BirdAnimations.Respawn);
                }
            }
        }

        /// <summary>
        /// Handles a removed element: BirdsCounter drops first on every call, then at most one type
        /// branch updates the other counters and reports events, and finally the object goes back
        /// to the pool.
        /// </summary>
        public void RemoveBird(BubbleBirds5.Game.GameElementBase callbackObject)
        {
            BirdsCounter--;
            if (callbackObject == null)
            {
                return;
            }

            var birdAnimated = callbackObject as BubbleBirds5.Game.GameElementAnimated;

            if (callbackObject.Type == ElementType.BirdCaged)
            {
                // Cages, animals and bosses each take one from the item counter, clamped so it
                // never goes negative.
                _itemCounter--;
                if (_itemCounter < 0)
                {
                    _itemCounter = 0;
                }

                // A broken cage is reported twice: as a generic destroy event and as a cage break
                // to GameEventManager.
                GEvents.Report(GE_Game.DestroyBirdCommonType.Create(callbackObject.Type, 1));
                CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameEventManager>.Instance.ReportCageBreak();
            }
            else if (ElementTypeExtension.IsAnimal(callbackObject.Type))
            {
                _itemCounter--;
                if (_itemCounter < 0)
                {
                    _itemCounter = 0;
                }

                // The animal report is skipped when no GameEventManager exists, but the generic
                // destroy event below is still sent.
                if (CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameEventManager>.Exist)
                {
                    CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameEventManager>.Instance.ReportAnimalFree(((BubbleBirds5.Game.GameElementAnimal) callbackObject).SubType);
                }
                GEvents.Report(GE_Game.DestroyBirdCommonType.Create(callbackObject.Type, 1));
            }
            else if (callbackObject.Type == ElementType.BossX7)
            {
                
                (callbackObject as BubbleBirds5.Game.GameElementBoss)?.UpdateHealPoints(-1);
                // Hitting the boss costs it one heal point, lowers the item counter and awards the
                // boss bonus.
                _itemCounter--;
                if (_itemCounter < 0)
                {
                    _itemCounter = 0;
                }
                
                CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.ScoreManager>.Instance.AddBossBonus();
            }
            else if (callbackObject.ActualType == (int)BubbleBirds5.Game.BirdType.Normal)
            {
                // Only birds whose ActualType is BirdType.Normal lower the simple bird counter.
                _simpleBirdsCounter--;
            }

            // A bird still playing its animation goes back to the pool when that animation
            // finishes. A stopped one returns to the pool at once.
            if (birdAnimated != null && birdAnimated.Animator.CurrentAnimationState == BubbleBirds5.SpineAnim.Animations.AnimationState.Play)
            {
                // The callback captures callbackObject, so the return to the pool happens only
                // after the current animation completes.
                birdAnimated.WaitAnimCompleted((typeAnim, data) =>
                {
                    if (callbackObject.IsAutoReturnToPool && CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Exist)
                    {
                        CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Instance.ReturnToPool(callbackObject);
                    }
                });
            }
            else
            {
                if (callbackObject.IsAutoReturnToPool && CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Exist)
                {
                    CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Instance.ReturnToPool(callbackObject);
                }
            }
        }

        public BubbleBirds5.Game.GameElementNest GetCenterGameElement()
        {
            return _centerGameElement;
        }

        public BubbleBirds5.Game.GameElementBoss GetBossReference()
        {
            return _bossReference;
        }

        /// <summary>
        /// Replaces the running bird count outright, for callers that recount the board themselves.
        /// </summary>
        public void UpdateBirdsCounter(int newValue)
        {
            BirdsCounter = newValue;
        }

        /// <summary>
        /// The nest, the anchor object and the color shift are kept; only the counters and the boss
        /// reference are cleared.
        /// </summary>
        public void Reset()
        {
            _itemCounter = 0;
            _simpleBirdsCounter = 0;
            BirdsCounter = 0;
            _bossReference = null;
        }

        /// <summary>
        /// First pass over the level: it records each cell's type in a layout map, counts or
        /// records obstacles, collects candidate positions and colors, then places relocated
        /// obstacles and prepares the color map before calling BuildLevel.
        /// </summary>
        private void GenerateLevel()
        {
            // The bounds start at plus and minus twice the row length and are then adjusted for
            // each cell before being passed to the generator.
            int maxX = BubbleBirds5.Game.GameConsts.RowLength * 2;
            int minX = BubbleBirds5.Game.GameConsts.RowLength * -2;
            int maxY = BubbleBirds5.Game.GameConsts.RowLength * 2;
            int minY = BubbleBirds5.Game.GameConsts.RowLength * -2;

            var layout = new Dictionary<GameBoardPoint, BubbleBirds5.Game.ElementType>();

            var currIceCounter = 0;
            var currMedCounter = 0;
            var currCloudCounter = 0;
            var currSarcCounter = 0;

            var newIceBirdPositions = new HashSet<GameBoardPoint>(); // Место для ледяной птицы
            var newMedBirdPositions = new HashSet<GameBoardPoint>(); // Место для медика
            var newCloudPositions = new HashSet<GameBoardPoint>(); // Место для облака
            var newSarcPositions = new HashSet<GameBoardPoint>(); // Место для саркофагов (изображение и замки)

            var availablePositionsForGenerator = new List<GameBoardPoint>(); // Все позиции, куда можно установить ледяную птицу
            var availablePositionsForCloud = new List<GameBoardPoint>(); // Все позиции, куда можно установить облако
            var availableSarcPositions = new List<GameBoardPoint>(); // Все позиции, куда можно установить саркофаги

            // Карта цветов для каждого игрового поля.
            var colorScheme = new Dictionary<GameBoardPoint, Color>();

            // Текущие цвета на уровне
            var lvlColors = new List<Color>();

            // Количество заменённых ячеек в каждом цвете
            var replacedColors = new Dictionary<Color, int>();

            foreach (IGameBoardElement cell in _loadedLevel)
            {
                var cellType = GetElementType(cell);

                // Увеличиваем размер игрового поля в случае если находим блок, что за его пределами.
                if (maxX > cell.Center.X) maxX = cell.Center.X;
                if (minX < cell.Center.X) minX = cell.Center.X;
                if (maxY > cell.Center.Y) maxY = cell.Center.Y;
                if (minY < cell.Center.Y) minY = cell.Center.Y;

                // Добавим ледяную птицу в пул только в том случае если флаг смешения установлен.
                if (cellType == ElementType.BirdMedic)
                {
                    // With MixObstacles set, existing medics and ice birds are only counted so
                    // they can be placed at random cells later; without it they keep their
                    // original positions.
                    if (_levelSettings.MixObstacles)
                    {
                        currMedCounter++;
                    }
                    else
                    {
                        newMedBirdPositions.Add(cell.Center);
                    }
                }
                else if (cellType == ElementType.BirdIce)
                {
                    if (_levelSettings.MixObstacles)
                    {
                        currIceCounter++;
                    }
                    else
                    {
                        newIceBirdPositions.Add(cell.Center);
                    }
                }

                // Sarcophagi and clouds are counted only while mixing; otherwise the cells keep
                // their own modifiers untouched.
                if (cell.Modifiers != null &&
                    cell.Modifiers.ContainsKey(GameComponentType.Sarcophagus) &&
                    _levelSettings.MixObstacles)
                {
                    currSarcCounter++;
                }

                // Добавим облако в пул только в том случае если флаг смешения установлен.
                if (cell.Modifiers != null &&
                    cell.Modifiers.ContainsKey(GameComponentType.Cloud) &&
                    _levelSettings.MixObstacles)
                {
                    currCloudCounter++;
                }

                // Положения для генератора
                if (ElementTypeExtension.IsGeneratorMixerApplicable(cellType))
                {
                    availablePositionsForGenerator.Add(cell.Center);
                }

                // Положения для облака
                if (ElementTypeExtension.IsCloudApplicable(cellType))
                {
                    availablePositionsForCloud.Add(cell.Center);
                }

                // Положения для саркофага
                if (ElementTypeExtension.IsSarcophagusApplicable(cellType))
                {
                    // A cell can receive a sarcophagus only if it has no modifiers at all or
                    // already carries a chain link or chain lock.
                    if ((cell.Modifiers == null
                         || cell.Modifiers.ContainsKey(GameComponentType.ChainLink)
                         || cell.Modifiers.ContainsKey(GameComponentType.ChainLock)))
                        availableSarcPositions.Add(cell.Center);
                }

                // Dictionary.Add throws on a repeated key, so two cells with the same Center stop
                // the build here.
                layout.Add(cell.Center, (BubbleBirds5.Game.ElementType)cellType);

                var cellColor = (int)BubbleBirds5.Model.Game.Birds.Color.Undefined;

                // Only simple birds, cages, medics and flowers carry a color; every other type
                // stays Undefined and is left out of the color lists.
                switch (cellType)
                {
                    case BubbleBirds5.Game.ElementType.BirdSimple:
                        cellColor = (int)(cell as ColorBird).Color;
                        break;
                    case BubbleBirds5.Game.ElementType.BirdCaged:
                        cellColor = (int)(cell as BirdCage).Color;
                        break;
                    case BubbleBirds5.Game.ElementType.BirdMedic:
                        cellColor = (int)(cell as BirdMedic).Color;
                        break;
                    case BubbleBirds5.Game.ElementType.Flower:
                        cellColor = (int)(cell as Flower).Color;
                        break;
                }

                var cellColorType = (Color)cellColor;
                if (cellColorType != Color.Undefined)
                {
                    // lvlColors collects each distinct color once, in the order cells are first
                    // seen.
                    if (!lvlColors.Contains(cellColorType))
                    {
                        lvlColors.Add(cellColorType);
                    }

                    // Не смешиваем, используем текущий цвет
                    if (!_mixColors)
                    {
                        colorScheme.Add(cell.Center, cellColorType);
                    }
                }
            }

            // Перемешиваем ячейки на которых изображена ледяная птица
            if (_levelSettings.MixObstacles)
            {
                // Устанавливаем рандомные позиции для ледяных птиц
                int rndIndex;
                GameBoardPoint randomCell;
                // Each ice bird takes a random candidate, steps forward with wrap-around past
                // cells already taken (with 5 candidates, a taken index 4 moves to 0), and then
                // removes the chosen cell, so at least currIceCounter candidates are needed.
                for (var i = 0; i < currIceCounter; i++)
                {
                    rndIndex = Random.Range(0, availablePositionsForGenerator.Count);
                    randomCell = availablePositionsForGenerator[rndIndex];
                    while (newIceBirdPositions.Contains(randomCell))
                    {
                        rndIndex++;
                        if (rndIndex >= availablePositionsForGenerator.Count)
                        {
                            rndIndex = 0;
                        }

                        randomCell = availablePositionsForGenerator[rndIndex];
                    }

                    availablePositionsForGenerator.Remove(randomCell);
                    newIceBirdPositions.Add(randomCell);

                    // убираем цвет с позиции под ледяной птицей
                    var colorAtCell = (int)Color.Undefined;
                    if (colorScheme.ContainsKey(randomCell))
                    {
                        colorAtCell = (int)colorScheme[randomCell];
                    }

                    if (colorAtCell != (int)Color.Undefined)
                    {
                        if (replacedColors.ContainsKey((Color)colorAtCell))
                        {
                            replacedColors[(Color)colorAtCell]++;
                        }
                        else
                        {
                            replacedColors.Add((Color)colorAtCell, 1);
                        }
                    }
                }
                
                // Устанавливаем рандомные позиции для медиков
                for (var i = 0; i < currMedCounter; i++)
                {
                    // Medics are drawn from the candidates left after the ice birds; their colors
                    // are assigned later by GetShiftedColor.
                    rndIndex = Random.Range(0, availablePositionsForGenerator.Count);
                    randomCell = availablePositionsForGenerator[rndIndex];
                    while (newIceBirdPositions.Contains(randomCell) && newMedBirdPositions.Contains(randomCell))
                    {
                        rndIndex++;
                        if (rndIndex >= availablePositionsForGenerator.Count)
                        {
                            rndIndex = 0;
                        }

                        randomCell = availablePositionsForGenerator[rndIndex];
                    }

                    availablePositionsForGenerator.Remove(randomCell);
                    newMedBirdPositions.Add(randomCell);
                }

                // Облака
                var i2 = 0;
                // Every drawn tile is removed from the candidate list, so each tile is tried at
                // most once and the loop needs at least currCloudCounter candidates.
                while (i2 < currCloudCounter)
                {
                    rndIndex = Random.Range(0, availablePositionsForCloud.Count);
                    var cloudTile = availablePositionsForCloud[rndIndex];

                    if (!newCloudPositions.Contains(cloudTile))
                    {
                        newCloudPositions.Add(cloudTile);
                        i2++;
                    }

                    availablePositionsForCloud.Remove(cloudTile);
                }

                // Саркофаги
                i2 = 0;
                // Sarcophagi use the same draw-and-remove scheme as clouds, over their own
                // candidate list.
                while (i2 < currSarcCounter)
                {
                    rndIndex = Random.Range(0, availableSarcPositions.Count);
                    var cloudTile = availableSarcPositions[rndIndex];

                    if (!newSarcPositions.Contains(cloudTile))
                    {
                        newSarcPositions.Add(cloudTile);
                        i2++;
                    }

                    availableSarcPositions.Remove(cloudTile);
                }
            }

            // Смешиваем цвета
            if (_mixColors)
            {
                // Рассчитываем маску для заливки игрового поля в случае если задано флагом применять различные цвета
                // и какое-то количество различных цветов.
                if (_levelSettings.ColorsCount > 0)
                {
                    // Пробуем определить все возможные цвета с которыми будем работать.
                    while (lvlColors.Count < _levelSettings.ColorsCount)
                    {
                        // Missing colors are taken from ITGeneratorTestConsts.Colors, starting at
                        // a random index and stepping forward with wrap-around past colors already
                        // used; a level with 3 colors and ColorsCount 5 gains two random colors.
                        var coloredIndex = Random.Range(0, ITGeneratorTestConsts.Colors.Length);
                        while (lvlColors.Contains(ITGeneratorTestConsts.Colors[coloredIndex]))
                        {
                            coloredIndex++;
                            if (coloredIndex >= ITGeneratorTestConsts.Colors.Length)
                            {
                                coloredIndex = 0;
                            }
                        }

                        lvlColors.Add(ITGeneratorTestConsts.Colors[coloredIndex]);
                    }

                    // Если получилось больше цветов чем необходимо, то удаляем случайный.
                    while (lvlColors.Count > _levelSettings.ColorsCount)
                    {
                        // Extra colors are dropped at random until exactly ColorsCount remain.
                        lvlColors.RemoveAt(Random.Range(0, lvlColors.Count));
                    }

                }

                // Рассчитываем карту цветов
                colorScheme = _gameBoardGenerator.CreateRandomBoard(layout, maxX, minX, maxY, minY,
                    lvlColors.ToArray(), _levelSettings.DomainSize);
            }

            // Сохраняем текущее рандомное смещение
            var tmpShift = _colorShiftRndId;

            // Двигаем цвета игрового поля в случайные позиции в цикле
            _colorShiftRndId = Random.Range(0, lvlColors.Count);
            // The new shift must differ from the previous build's shift whenever there is more
            // than one color; with 4 colors and a previous shift of 2, it redraws until it gets 0,
            // 1 or 3. With one color the shift is always 0.
            while (tmpShift == _colorShiftRndId && lvlColors.Count > 1)
            {
                _colorShiftRndId = Random.Range(0, lvlColors.Count);
            }

            BuildLevel(colorScheme, newIceBirdPositions, newMedBirdPositions, newCloudPositions,
                newSarcPositions, lvlColors, replacedColors);
        }
        
        /// <summary>
        /// Second pass over the same cells: it applies the relocated obstacles and creates one game
        /// element per cell, choosing the kind by position sets first and by the cell's data class
        /// second, then runs the stored callback.
        /// </summary>
        private void BuildLevel(Dictionary<GameBoardPoint, Color> colorScheme,
            HashSet<GameBoardPoint> newIceBirdPositions,
            HashSet<GameBoardPoint> newMedBirdPositions,
            HashSet<GameBoardPoint> newCloudPositions,
            HashSet<GameBoardPoint> newSarcPositions,
            List<Color> lvlColors,
            Dictionary<Color, int> replacedColors)
        {
            foreach (var cell in _loadedLevel)
            {
                // modifiers is the cell's own dictionary when it exists, so the removals below
                // also change what this variable holds.
                var modifiers = cell.Modifiers;
                if (_levelSettings.MixObstacles)
                {
                    // Удаляем все облака если имеем перемешивание препятствий
                    if (cell.Modifiers != null)
                    {
                        if (cell.Modifiers.ContainsKey(GameComponentType.Cloud))
                        {
                            // Removing the original clouds and sarcophagi first lets the Add calls
                            // below succeed without a duplicate key.
                            cell.Modifiers.Remove(GameComponentType.Cloud);
                        }

                        // Удаляем все саркофаги если имеем перемешивание препятствий
                        if (cell.Modifiers.ContainsKey(GameComponentType.Sarcophagus))
                        {
                            cell.Modifiers.Remove(GameComponentType.Sarcophagus);
                        }
                    }

                    // Добавляем облако если позиция входит в коллекцию
                    if (newCloudPositions.Contains(cell.Center))
                    {
                        if (modifiers == null) modifiers = new Dictionary<GameComponentType, IComponentParams>();
                        modifiers.Add(GameComponentType.Cloud, null);
                    }

                    if (newSarcPositions.Contains(cell.Center))
                    {
                        // Each new sarcophagus starts in one of two states with equal odds, since
                        // Range(0, 10) returns 0 through 9.
                        var sarcophagusParams = new SarcophagusParams {InitialState = Random.Range(0, 10) < 5};
                        if (modifiers == null) modifiers = new Dictionary<GameComponentType, IComponentParams>();
                        modifiers.Add(GameComponentType.Sarcophagus, sarcophagusParams);
                    }
                }


                // Position sets win over the cell's own class: a chosen ice or medic cell becomes
                // that bird whatever it held, and a former medic or ice cell that lost its
                // position becomes a simple bird through the next branches.
                if (newIceBirdPositions.Contains(cell.Center))
                {
                    SpawnBird(cell.Center, BubbleBirds5.Game.ElementType.BirdIce, 0, modifiers);
                }
                else if (newMedBirdPositions.Contains(cell.Center))
                {
                    // Получаем цвет птицы
                    SpawnBird(cell.Center, BubbleBirds5.Game.ElementType.BirdMedic,
                        (int)GetShiftedColor(colorScheme, cell.Center, lvlColors, replacedColors),
                        modifiers);
                }
                else if (cell is BirdMedic || cell is FrozenBird || cell is ColorBird)
                {
                    AddSimpleBird(cell.Center, GetShiftedColor(colorScheme, cell.Center, lvlColors, replacedColors), modifiers);
                }
                else if (cell is BirdCage)
                {
                    // The shifted color is written back into the cage data before creation,
                    // because AddSimpleElement reads the color from the data.
                    var birdObjData = cell as BirdCage;
                    birdObjData.Color = GetShiftedColor(colorScheme, cell.Center, lvlColors, replacedColors);
                    AddSimpleElement(birdObjData, BubbleBirds5.Game.ElementType.BirdCaged, modifiers);
                    _itemCounter++;
                }
                else if (cell is Flower)
                {
                    var birdObjData = cell as Flower;
                    birdObjData.Color = GetShiftedColor(colorScheme, cell.Center, lvlColors, replacedColors);
                    AddSimpleElement(birdObjData, BubbleBirds5.Game.ElementType.Flower, modifiers);
                }
                else if (cell is ElectricBird)
                {
                    AddSimpleElement(cell, BubbleBirds5.Game.ElementType.BirdLightning, modifiers);
                }
                else if (cell is ZombieBird)
                {
                    AddSimpleElement(cell, BubbleBirds5.Game.ElementType.BirdZombie, modifiers);
                }
                else if (cell is MetalBird)
                {
                    AddSimpleElement(cell, BubbleBirds5.Game.ElementType.BirdMetal, modifiers);
                }
                else if (cell is SpikeBird)
                {
                    AddSimpleElement(cell, BubbleBirds5.Game.ElementType.BirdSpike, modifiers);
                }
                else if (cell is TornadoBird)
                {
                    AddSimpleElement(cell, BubbleBirds5.Game.ElementType.BirdTornado, modifiers);
                }
                else if (cell is Bubble)
                {
                    AddSimpleElement(cell, BubbleBirds5.Game.ElementType.Bubble, modifiers);

                }
                else if (cell is BirdNest)
                {
                    // Half of the vertical span between the top bound and the adjusted bottom
                    // bound, measured in cells and truncated to an integer.
                    var halfGameboardSize =
                        (int) ((CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameUtils>.Instance.GetTopBound() -
                                (CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameUtils>.Instance.GetBottomBound() -
                                 BubbleBirds5.Game.GameConsts.BirdCollectorMargin +
                                 BubbleBirds5.Game.GameConsts.NestYPosition +
                                 BubbleBirds5.Game.GameConsts.MinLaunchHeight))) /
                        BubbleBirds5.Game.GameConsts.CellWidth / 2;

                    // Регистрируем гнезда
                    _centerGameElement =
                        AddSimpleElement(cell as BirdNest, BubbleBirds5.Game.ElementType.BirdNest, modifiers) as
                            BubbleBirds5.Game.GameElementNest;
                    _centerGameElement.InitAnimation();
                    // The container's x comes from the camera resolution, and its y moves by the
                    // nest's distance from the half-size mark, in cell widths.
                    _gameBoardContainer.transform.position = new Vector3(
                        CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameUtils>.Instance.GetCameraResolution(false)
                            .x / 46f,
                        _gameBoardContainer.transform.position.y +
                        (_centerGameElement.Center.X - halfGameboardSize + 1) *
                        BubbleBirds5.Game.GameConsts.CellWidth,
                        _gameBoardContainer.transform.position.z);

                    // A kinematic anchor without gravity is placed at the nest's world position,
                    // and a hinge joint on the container connects to it, so the board turns around
                    // the nest.
                    _gameBoardCenter = new GameObject("GameBoardCenter");
                    _gameBoardCenter.transform.parent = _gameBoardContainer.transform.parent;
                    if (_centerGameElement != null)
                    {
                        _gameBoardCenter.transform.position =
                            (Vector3) CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameUtils>.Instance
                                .PointToCoords(_centerGameElement.Center, true);
                        var anchorRigidBody = _gameBoardCenter.AddComponent<Rigidbody2D>();
                        anchorRigidBody.gravityScale = 0;
                        anchorRigidBody.isKinematic = true;

                        var joint = _gameBoardContainer.AddComponent<HingeJoint2D>();
                        joint.connectedBody = anchorRigidBody;

                        joint.anchor = new Vector2(_centerGameElement.transform.localPosition.x,
                            _centerGameElement.transform.localPosition.y);
                        // The nest is moved under the container's parent so it does not turn with
                        // the board, and its z is offset to cancel the container's depth.
                        _centerGameElement.transform.parent = _gameBoardContainer.transform.parent;
                        _centerGameElement.transform.position += new Vector3(0, 0,
                            -1.0f * _gameBoardContainer.transform.position.z);
                    }

                    // No gravity and an angular drag of 3 slow the board's spin. The nest only has
                    // a BirdRotateBlock when the level type is Rotate, since AddSimpleElement adds
                    // it only then.
                    _containerRigidBody2D = _gameBoardContainer.GetComponent<Rigidbody2D>();
                    _containerRigidBody2D.gravityScale = 0;
                    _containerRigidBody2D.angularDrag = 3;
                    _centerGameElement.GetComponent<BubbleBirds5.Game.BirdRotateBlock>().AssignCenter(_containerRigidBody2D);
                    _centerGameElement.transform.position += new Vector3(0, 0, -5.0f);
                }
                else if (cell is Animal)
                {
                    // Animals and bosses both count as items, just like cages.
                    AddAnimal(cell as Animal);
                    _itemCounter++;
                }
                else if (cell is Boss)
                {
                    // Регистрируем босса
                    AddBoss(cell as Boss);
                    _itemCounter++;
                }
                else
                {
                    // Cells of any other class are logged and skipped, and building continues.
                    _logger.LogFormat(this, "LevelLoadedCallback ERROR! Unknown element - {0}", cell.ID);
                }
            }

            // The callback runs only after every cell has been processed.
            InvokeCallback();
        }

        /// <summary>
        /// Finds a cell's color in the map, or else takes the first color in replacedColors and
        /// uses up one of its count, then rotates it through the palette by the shift. With palette
        /// [Red, Green, Blue] and shift 2, Green at index 1 becomes index 3, wrapped to 0: Red.
        /// </summary>
        private Color GetShiftedColor(Dictionary<GameBoardPoint, Color> colorScheme, GameBoardPoint center,
            List<Color> lvlColors, Dictionary<Color, int> replacedColors)
        {
            var cellColor = Color.Undefined;

            if (colorScheme.ContainsKey(center))
            {
                cellColor = colorScheme[center];
            }

            // Если данная ячейка была заменена, то мы возьмём цвет из замещённых ячеек.
            if (cellColor == Color.Undefined && replacedColors.Count > 0)
            {
                // Colors taken from cells covered by ice birds are handed to cells that have no
                // color, one per use, until each count reaches zero.
                cellColor = replacedColors.ElementAt(0).Key;
                if (replacedColors[cellColor] > 1)
                {
                    replacedColors[cellColor]--;
                }
                else
                {
                    replacedColors.Remove(cellColor);
                }
            }

            if (cellColor == Color.Undefined)
            {
                _logger.LogErrorFormat(this, "Unable to get color for {0}, {1}", center.X, center.Y);
            }

            // Получаем новый цвет уменьшая его на значение _colorShiftRndId. Необходимо для обеспечения
            // различных цвета игрового поля при его перемешивании.
            var newColorId = lvlColors.IndexOf(cellColor) + _colorShiftRndId;

            if (newColorId >= lvlColors.Count)
            {
                newColorId -= lvlColors.Count;
            }

            return lvlColors[newColorId];
        }

        /// <summary>
        /// Maps a cell's data class to its element type, and the first match wins. Animals map to
        /// the generic Animal type, and classes not listed here, such as Bubble or Boss, give
        /// Undefined; BuildLevel decides by class, not by this value.
        /// </summary>
        private BubbleBirds5.Game.ElementType GetElementType(IGameBoardElement element)
        {
            if (element is ColorBird)
            {
                return BubbleBirds5.Game.ElementType.BirdSimple;
            }

            if (element is BirdCage)
            {
                return BubbleBirds5.Game.ElementType.BirdCaged;
            }

            if (element is ElectricBird)
            {
                return BubbleBirds5.Game.ElementType.BirdLightning;
            }

            if (element is ZombieBird)
            {
                return BubbleBirds5.Game.ElementType.BirdZombie;
            }

            if (element is MetalBird)
            {
                return BubbleBirds5.Game.ElementType.BirdMetal;
            }

            if (element is SpikeBird)
            {
                return BubbleBirds5.Game.ElementType.BirdSpike;
            }

            if (element is BirdMedic)
            {
                return BubbleBirds5.Game.ElementType.BirdMedic;
            }

            if (element is FrozenBird)
            {
                return BubbleBirds5.Game.ElementType.BirdIce;
            }
            if (element is TornadoBird)
            {
                return BubbleBirds5.Game.ElementType.BirdTornado;
            }

            if (element is BirdNest)
            {
                return BubbleBirds5.Game.ElementType.BirdNest;
            }

            if (element is Flower)
            {
                return BubbleBirds5.Game.ElementType.Flower;
            }

            if (element is Animal)
            {
                return BubbleBirds5.Game.ElementType.Animal;
            }

            return BubbleBirds5.Game.ElementType.Undefined;
        }

        /// <summary>
        /// Creates an element from level data: it uses the zombie start count and Full flag, Init
        /// (ice birds use their own overload), colors from the cell data, and the medic's own
        /// power. It returns the registered element, or null if GameUtils rejected it.
        /// </summary>
        private BubbleBirds5.Game.GameElementBase AddSimpleElement(IGameBoardElement element, BubbleBirds5.Game.ElementType type, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            var birdElement = CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameElementFactory>.Instance.CreateElement(type);

            if (type == BubbleBirds5.Game.ElementType.BirdZombie)
            {
                (birdElement as BubbleBirds5.Game.GameElementZombie).Init(element.Center, (element as ZombieBird).StartCount,
                    (element as ZombieBird).Type == ZombieBird.ZombieType.Full);
            }

            if (type == BubbleBirds5.Game.ElementType.BirdIce)
            {
                (birdElement as BubbleBirds5.Game.GameElementIce).Init(element.Center, modifiers);
            }
            else
            {
                birdElement.Init(element.Center, type, modifiers);
            }

            if (type == BubbleBirds5.Game.ElementType.BirdCaged)
            {
                (birdElement as BubbleBirds5.Game.GameElementCage).SetBirdColor((element as BirdCage).Color);
            }
            else if (type == BubbleBirds5.Game.ElementType.Flower)
            {
                (birdElement as BubbleBirds5.Game.GameElementFlower).SetBirdColor((element as Flower).Color);
            }
            else if (type == BubbleBirds5.Game.ElementType.BirdMedic)
            {
                (birdElement as BubbleBirds5.Game.GameElementMedic).SetBirdColor((element as BirdMedic).Color);
                (birdElement as BubbleBirds5.Game.GameElementMedic).SetPower((element as BirdMedic).Power);
            }

            // The returned element is the one GameUtils registered; a null result skips both the
            // counter and the rotate block.
            birdElement = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(birdElement,
                type) as BubbleBirds5.Game.GameElementBase;

            if (birdElement != null)
            {
                BirdsCounter++;

                if (_currentLevelType == LevelType.Rotate)
                {
                    birdElement.gameObject.AddComponent<BubbleBirds5.Game.BirdRotateBlock>().Init(false);
                }
            }

            return birdElement;
        }

        private void AddAnimal(Animal newAnimal)
        {
            // Relies on the animal element types following AnimalSmall in order of size, so a size
            // value of 1 selects the type one after AnimalSmall.
            var concreteType = BubbleBirds5.Game.ElementType.AnimalSmall + (int) newAnimal.Size;

            var animalData = (BubbleBirds5.Game.GameElementAnimal)CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameElementFactory>.Instance.CreateElement(concreteType, (int)newAnimal.Type);
            animalData.Init(newAnimal.Center, newAnimal.GetSelfCoordinates(), concreteType, newAnimal.Type, newAnimal.Modifiers);

            if (CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameUtils>.Instance.AddGameElement(animalData, concreteType) != null)
            {
                BirdsCounter++;
            }
        }

        /// <summary>
        /// Creates the boss with its health, three spawn configurations and maximum color, and
        /// keeps the registered element as the reference that GetBossReference returns.
        /// </summary>
        private void AddBoss(Boss boss)
        {
            _bossReference = CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameElementFactory>.Instance.CreateElement(BubbleBirds5.Game.ElementType.BossX7) as BubbleBirds5.Game.GameElementBoss;

            if (_bossReference != null)
            {
                _bossReference.Init(boss.HealthPoints,
                    new DataBossSpawn[] {boss.SpawnBirds1, boss.SpawnBirds2, boss.SpawnBirds3}, boss.MaxColor,
                    boss.Center, boss.GetSelfCoordinates(), boss.Modifiers);
                _bossReference = 
                    CalveVel.Helpers.Singleton.Singleton<BubbleBirds5.Game.GameUtils>.Instance.AddGameElement(_bossReference,
                        BubbleBirds5.Game.ElementType.BossX7) as BubbleBirds5.Game.GameElementBoss;
                // The counter increments even when registration returns null and the reference
                // becomes null.
                BirdsCounter++;
            }
            else
            {
                _logger.Log(this, "Unable to add boss element");
            }
        }

        private void InvokeCallback()
        {
            // The null-conditional call lets Init be given no callback.
            _storedCallback?.Invoke();
        }
    }
}
