/*
 * Relays game-scene notifications and left-button touch input to whatever subscribes to them.
 * Gameplay code calls the Report methods, and each one raises its matching delegate only when it
 * has handlers. Update reads the mouse every frame, turns screen positions into world points
 * through the GameUtils screen camera, and suppresses board input when a press lands on a collider
 * seen by the UI camera. Two flags are shared between calls: the static _isActiveTouch, which
 * gates all input, and _isPopupDisplayed, which is set on press and read on drag and release.
 * Setup is started by the OnAllMaterial-loaded global event and then runs through direct calls to
 * GameUtils, GameSight and GameBoardManager.
 */
using System;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Leaderboard;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using static BubbleBirds5.Model.Game.Animal;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using Game.GameObjects;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Derives from Singleton&lt;GameEventManager&gt; and overrides its Init and Dispose. Most
    /// notifications are instance delegates reached through the singleton instance.
    /// onActiveDarkBackground, onActiveBlockTouch and onUpdateLeaderboard are static events, so
    /// they belong to the type rather than to any one instance.
    /// </summary>
    public class GameEventManager : Singleton<GameEventManager>
    {
        /// <summary>
        /// Action invoked when Dark Background state was changed
        /// </summary>
        public static event Action<bool> onActiveDarkBackground;
        
        /// <summary>
        /// Raised by ReportActiveBlockTouch with the same flag it receives. True means touch input
        /// is now blocked, because the flag is stored inverted in _isActiveTouch before this event
        /// fires.
        /// </summary>
        public static event Action<bool> onActiveBlockTouch;

        /// <summary>
        /// Action invoked to update leaderboard
        /// </summary>
        public static event Action<DataCashLeaderboard> onUpdateLeaderboard;

        /// <summary>
        /// Action invoked when Player Press Down Left Mouse Button on Game Board
        /// </summary>
        public event Action<Vector3> GameboardMouseLBDown;

        /// <summary>
        /// Action invoked when Player Press Up Left Mouse Button on Game Board
        /// </summary>
        public event Action<Vector3> GameboardMouseLBUp;
        
        /// <summary>
        /// Action invoked when Player Press Up Left Mouse Button on Game Board
        /// </summary>
        public event Action<Vector3, bool> GameboardMouseLBUpUnfiltered;

        /// <summary>
        /// Action invoked when Player Drag on Game Board
        /// </summary>
        public Action<Vector3> GameboardMouseDrag;

        /// <summary>
        /// Action invoked when Level Loaded
        /// </summary>
        public event Action LevelLoadedAction;

        /// <summary>
        /// Action invoked when Level Ready
        /// </summary>
        public event Action LevelReadyAction;

        /// <summary>
        /// Action invoked when Level Completed
        /// </summary>
        public event Action LevelCompleteAction;

        /// <summary>
        /// Action invoked when Level Restart Initiated
        /// </summary>
        public event Action LevelRestartInitAction;

        /// <summary>
        /// Action invoked when Level Restart completed
        /// </summary>
        public event Action LevelRestartCompleteAction;

        /// <summary>
        /// Action invoked when boosts are applied
        /// </summary>
        public event Action BoostsAppliedAction;

        /// <summary>
        /// Action invoked when bullet hits something on board
        /// </summary>
        public event Action<IBirdHitParams> BirdHitAction;

        /// <summary>
        /// Action invoked when new bird available for preview
        /// </summary>
        public event Action BirdAddAction;

        /// <summary>
        /// Action invoked when bounce chain destroying started
        /// </summary>
        public event Action<int, int> ChainProcessStartAction;

        /// <summary>
        /// Action invoked when bounce chain destroying complete
        /// </summary>
        public event Action<int> ChainProcessCompleteAction;

        /// <summary>
        /// Carries the chain id passed to ReportChainBuildComplete. ChainAnimationCompleteAction
        /// carries the same kind of id from ReportChainAnimationComplete.
        /// </summary>
        public event Action<int> ChainBuildCompleteAction;

        /// <summary>
        /// Action invoked when match chain destroying started
        /// </summary>
        public event Action<int, int> MatchChainProcessStartAction;

        /// <summary>
        /// Action invoked when match chain destroying complete
        /// </summary>
        public event Action<int> ChainAnimationCompleteAction;
        
        /// <summary>
        /// Запуск ракеты под отбрасывание
        /// </summary>
        public event Action BirdSwapAction;
        
        /// <summary>
        /// Отбрасывание началось
        /// </summary>
        public event Action<BulletType> BirdLaunchAction;

        /// <summary>
        /// Сдвиг board, предварительное событие
        /// </summary>
        public event Action<float> GameBoardMoveStart;
        
        /// <summary>
        /// Сдвиг board, свершившийся факт
        /// </summary>
        public event Action<float> GameBoardMoveComplete;
        
        /// <summary>
        /// Когда обновился счетчик выстрелов
        /// </summary>
        public event Action<int> ShotCounterUpdatedAction;

        /// <summary>
        /// Когда обновился счетчик выстрелов
        /// </summary>
        public event Action BonusShotsUpdatedAction;

        /// <summary>
        /// Анимация шагов останавлена
        /// </summary>
        public event Action<bool> AlarmAnimationSetAction;

        /// <summary>
        /// Уровень продолжается
        /// </summary>
        public event Action LevelProceedAction;

        /// <summary>
        /// Начало анимации выигрыша
        /// </summary>
        public event Action WinAnimationStartedAction;

        /// <summary>
        /// Уровень выигран
        /// </summary>
        public event Action LevelWinAction;

        /// <summary>
        /// Начало анимации проигрыша
        /// </summary>
        public event Action LoseAnimationStartedAction;

        /// <summary>
        /// Уровень проигран
        /// </summary>
        public event Action LevelLoseAction;

        /// <summary>
        /// Анимация освобождения начата
        /// </summary>
        public event Action AnimalFreeAnimationAction;

        /// <summary>
        /// Освобождено животное
        /// </summary>
        public event Action<AnimalType> AnimalFreeAction;

        /// <summary>
        /// Клетка разбита
        /// </summary>
        public event Action CageBreakAction;

        /// <summary>
        /// Гнездо освобождено
        /// </summary>
        public event Action NestFreeAction;

        /// <summary>
        /// Raised by ReportSetPowerUp with the PowerUpType value it receives, unchanged.
        /// </summary>
        public event Action<PowerUpType> OnSetPowerUp;

        /// <summary>
        /// Обновлено активное состояние босса
        /// </summary>
        public event Action<bool> BossActiveAction;

        /// <summary>
        /// Босс выскочил из бездны
        /// </summary>
        public event Action BossSpawnAction;

        /// <summary>
        /// Босс умер. Тоже требует контроллер
        /// </summary>
        public event Action BossDeathAction;
        
        /// <summary>
        /// Carries the pool id given to ReportBirdCollectAnimation. This manager does not interpret
        /// the id.
        /// </summary>
        public event Action<int> BirdCollectAnimationAction;

        /// <summary>
        /// Испускающий зомби элемент нашел место куда можно запулиться.
        /// </summary>
        public Action<GameElementZombie> BirdZombieAction;

        /// <summary>
        /// This and the members below it are plain delegate fields rather than events. Any class
        /// can therefore invoke them directly, or assign them with = and so drop every handler
        /// already attached, not only add with +=.
        /// </summary>
        public Action<BulletType> FirstNestBirdChangedAction;

        /// <summary>
        /// Receives the world point passed to ReportLaunchInit.
        /// </summary>
        public Action<Vector3> LaunchInitAction;

        /// <summary>
        /// Зомби кушает животное
        /// </summary>
        public Action ZombieEatAnimalAction;

        /// <summary>
        /// Частичка field охваченная тесловой дугой исчезнет
        /// </summary>
        public Action BirdElectricBlowupAction;

        /// <summary>
        /// Тот же механизм что у теслы для родон
        /// </summary>
        public Action BirdIceUpdateAction;

        /// <summary>
        /// Тот же механизм что у Теслы, но используется несколько раз, поэтому отдельный экшн
        /// </summary>
        public Action BirdTornadoUpdateAction;

        /// <summary>
        /// После окончательного обновления тоцнадо
        /// </summary>
        public Action BirdTornadoBlowupAction;

        /// <summary>
        /// Статус пауэрапа ожидаемо изменился
        /// </summary>
        public Action<BulletType, bool> PowerupActiveAction;

        public Action<BulletType> PowerupMatchAction;

        public Action<BulletType> PowerupStartAction;

        /// <summary>
        /// Fed from Unity's OnApplicationFocus message with the new focus state: true when focus is
        /// gained and false when it is lost.
        /// </summary>
        public Action<bool> ApplicationFocus;

        /// <summary>
        /// Static, so it starts as true once per type load and is shared by every instance. Init
        /// and Dispose do not reset it, so a new instance inherits whatever the last
        /// ReportActiveBlockTouch call left.
        /// </summary>
        private static bool _isActiveTouch = true;

        /// <summary>
        /// Set on each left-button press. It is true when that press hit a collider through the UI
        /// camera, and it stays that way until the next press. While it is true, drag events are
        /// held back, and the filtered release is skipped.
        /// </summary>
        private bool _isPopupDisplayed = false;
        
        /// <summary>
        /// Assigned in Init. ReportChainProcessStart and ReportChainProcessComplete use it without
        /// a null check, so they need Init to have run first.
        /// </summary>
        private CustomLogProvider _logger;

        /// <summary>
        /// The logger is fetched before base.Init runs, and so is the one-shot listener for the
        /// material-loaded event.
        /// </summary>
        public override void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            
            // Registers the handler that starts positioning of the game utilities once all
            // materials are loaded.
            GEvents.AddListener<OnLoadAllMaterial>(OnLoadMaterial);
            
            base.Init();
        }

        /// <summary>
        /// Handles one material-loaded event and then hands control to the setup chain through
        /// ReportPositioningComplete.
        /// </summary>
        private void OnLoadMaterial(OnLoadAllMaterial data)
        {
            // The listener is removed before anything else so that a repeated OnLoadAllMaterial
            // event cannot start the utility setup a second time.
            GEvents.RemoveListener<OnLoadAllMaterial>(OnLoadMaterial);
            
            ReportPositioningComplete();
        }

        /// <summary>
        /// Runs once per frame. The checks run in order: drag, press, release, then debug keys. Any
        /// early return skips everything after it for that frame.
        /// </summary>
        private void Update()
        {
            // While touch is blocked, nothing below runs, and that includes the debug keys.
            if (!_isActiveTouch) return;

            if (Input.GetMouseButton(0))
            {
                // On the frame of a press, GetMouseButton is already true, so this drag check runs
                // before the press check below has refreshed _isPopupDisplayed. That frame's drag
                // is therefore filtered by the previous press's result.
                if (!_isPopupDisplayed)
                {
                    if (GameboardMouseDrag != null)
                    {
                        // GetPoint(0f) returns the ray's origin. That origin is the mouse position
                        // projected onto the screen camera's near plane in world space, and it is
                        // what every board input handler receives.
                        var inputPos
                            = Singleton<GameUtils>.Instance.ScreenCamera.ScreenPointToRay(Input.mousePosition)
                                .GetPoint(0f);
                        GameboardMouseDrag.Invoke(inputPos);
                    }
                }
            }

            // A press is tested against the UI camera first. Only a press that misses every
            // collider counts as a board press.
            if (Input.GetMouseButtonDown(0))
            {
                var ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);

                // Physics.Raycast with only a ray uses unlimited distance and the default layer
                // mask, so any collider in front of the UI camera counts as a hit.
                if (Physics.Raycast(ray))
                {
                    _isPopupDisplayed = true;
                    // This return leaves Update for the whole frame. A release or debug key on the
                    // same frame is then not processed.
                    return;
                }

                // Cleared before notifying, so listeners of the press and later drags in this
                // gesture see board input as allowed.
                _isPopupDisplayed = false;

                if (GameboardMouseLBDown != null)
                {
                    var inputPos
                        = Singleton<GameUtils>.Instance.ScreenCamera.ScreenPointToRay(Input.mousePosition)
                            .GetPoint(0f);
                    
                    GameboardMouseLBDown.Invoke(inputPos);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                var ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
                // The world point is computed once and shared by both release events, so filtered
                // and unfiltered listeners get the same position.
                var inputPos
                    = Singleton<GameUtils>.Instance.ScreenCamera.ScreenPointToRay(Input.mousePosition)
                        .GetPoint(0f);
                
                // Fires on every release, even over UI. The second argument tells listeners
                // whether the press that began this gesture was over a collider. For example,
                // pressing on a UI button and releasing on the board yields (point, true).
                if(GameboardMouseLBUpUnfiltered != null)
                    GameboardMouseLBUpUnfiltered.Invoke(inputPos, _isPopupDisplayed);
                


                // The filtered release needs both the release point to miss UI colliders and the
                // press to have started off UI. Either condition alone returns and skips the debug
                // keys for this frame.
                if (Physics.Raycast(ray) || _isPopupDisplayed) return;

                if (GameboardMouseLBUp != null)
                {
                    GameboardMouseLBUp.Invoke(inputPos);    
                }
            }

            // Keyboard shortcuts that call the test methods of the board and view controllers.
            // They are only read while touch is active and no early return has happened this
            // frame.
            if (Input.GetKeyDown("space"))
            {
                Singleton<GameBoardManager>.Instance.TestWin();
            }

            if (Input.GetKeyUp(KeyCode.LeftControl))
            {
                // Passes -5 to TestShotReduce on the release of Left Control.
                Singleton<GameBoardManager>.Instance.TestShotReduce(-5);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                Singleton<GameViewController>.Instance.TestRestart();
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                Singleton<GameViewController>.Instance.TestQuit();
            }

            if (Input.GetKeyUp(KeyCode.KeypadMinus))
            {
                // Each press halves or doubles the global time scale. Starting from 1, two minus
                // presses give 0.25 and one plus press then gives 0.5. The value is logged after
                // each change.
                Time.timeScale /= 2;
                Debug.Log("Time.timeScale = " + Time.timeScale);
            }
            if (Input.GetKeyUp(KeyCode.KeypadPlus))
            {
                Time.timeScale *= 2;
                Debug.Log("Time.timeScale = " + Time.timeScale);
            }
        }

        /// <summary>
        /// Each Report method here follows the same pattern: with no handlers it does nothing.
        /// Otherwise the handlers run synchronously in subscription order on the caller's thread,
        /// and an exception from one stops the rest and reaches the caller.
        /// </summary>
        public void ReportBirdAdd()
        {
            if (BirdAddAction != null)
            {
                BirdAddAction.Invoke();
            }
        }

        public void ReportChainProcessStart(int chainType, int chainCount)
        {
            // The cast to ChainType only affects the log text. Listeners still receive the raw
            // int, and a value with no matching enum member is logged as its number.
            _logger.LogFormat(this, "ReportChainProcessStart {0}", (GameChainConsts.ChainType) chainType);
            
            if (ChainProcessStartAction != null)
            {
                // Arguments are forwarded in the same order, chain type first and count second.
                ChainProcessStartAction.Invoke(chainType, chainCount);
            }
        }

        public void ReportChainProcessComplete(int chainType)
        {
            _logger.LogFormat(this, "ReportChainProcessComplete {0}", (GameChainConsts.ChainType) chainType);
            
            if (ChainProcessCompleteAction != null)
            {
                ChainProcessCompleteAction.Invoke(chainType);
            }
        }

        public void ReportBirdSwap()
        {
            if (BirdSwapAction != null)
            {
                BirdSwapAction.Invoke();
            }
        }


        public void ReportAnimalFreeAnimationStart()
        {
            if (AnimalFreeAnimationAction != null)
            {
                AnimalFreeAnimationAction.Invoke();
            }
        }

        public void ReportAnimalFree(AnimalType type)
        {
            if (AnimalFreeAction != null)
            {
                AnimalFreeAction.Invoke(type);
            }
        }

        public void ReportCageBreak()
        {
            if (CageBreakAction != null)
            {
                CageBreakAction.Invoke();
            }
        }

        public void ReportNestFree()
        {
            if (NestFreeAction != null)
            {
                NestFreeAction.Invoke();
            }
        }

        /// <summary>
        /// The pool id is forwarded unchanged to BirdCollectAnimationAction.
        /// </summary>
        public void ReportBirdCollectAnimation(int poolId)
        {
            if (BirdCollectAnimationAction != null)
            {
                BirdCollectAnimationAction.Invoke(poolId);
            }
        }

        /// <summary>
        /// Gets invoked when player presses level restart button
        /// </summary>
        public void ReportLevelRestartInit()
        {
            if (LevelRestartInitAction != null)
            {
                LevelRestartInitAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when all utils have done their job
        /// </summary>
        public void ReportLevelRestartComplete()
        {
            if (LevelRestartCompleteAction != null)
            {
                LevelRestartCompleteAction.Invoke();
            }
        }

        public void ReportFirstNestBirdChanged(BulletType bulletType)
        {
            if (FirstNestBirdChangedAction != null)
            {
                FirstNestBirdChangedAction.Invoke(bulletType);
            }
        }


        /// <summary>
        /// Gets invoked when bullet hits something on game board
        /// </summary>
        public void ReportHit(IBirdHitParams birdHitParams)
        {
            if (BirdHitAction != null)
            {
                BirdHitAction.Invoke(birdHitParams);
            }
        }

        /// <summary>
        /// Forwards the board point of the wall hit to WallHitAction, a plain delegate field
        /// declared just below. C# allows members to be used before their declaration.
        /// </summary>
        public void ReportWallHit(GameBoardPoint hitPoint)
        {
            if (WallHitAction != null)
            {
                WallHitAction.Invoke(hitPoint);
            }
        }

        public Action<GameBoardPoint> WallHitAction;

        public void ReportTopHelperHit()
        {
            if (TopHelperHitAction != null)
            {
                TopHelperHitAction.Invoke();
            }
        }

        public Action TopHelperHitAction;

        public void ReportChainBuildComplete(int chainId)
        {
            if (ChainBuildCompleteAction != null)
            {
                ChainBuildCompleteAction.Invoke(chainId);
            }
        }

        /// <summary>
        /// The ball count and match count are forwarded in the order received, so subscribers must
        /// read the first int as balls and the second as matches.
        /// </summary>
        public void ReportMatchChainProcessStart(int ballsCount, int matchCount)
        {
            if (MatchChainProcessStartAction != null)
            {
                MatchChainProcessStartAction.Invoke(ballsCount, matchCount);
            }
        }

        public void ReportChainAnimationComplete(int chainId)
        {
            if (ChainAnimationCompleteAction != null)
            {
                ChainAnimationCompleteAction.Invoke(chainId);
            }
        }

        public void ReportSightDisplayed()
        {
            if (SightDisplayedAction != null)
            {
                SightDisplayedAction.Invoke();
            }
        }

        public Action SightDisplayedAction;

        public void ReportSightMoved()
        {
            if (SightMovedAction != null)
            {
                SightMovedAction.Invoke();
            }
        }

        public Action SightMovedAction;

        public void ReportShotCounterUpdated(int counter)
        {
            if (ShotCounterUpdatedAction != null)
            {
                ShotCounterUpdatedAction.Invoke(counter);
            }
        }

        public void ReportBonusShotsUpdated()
        {
            if (BonusShotsUpdatedAction != null)
            {
                BonusShotsUpdatedAction.Invoke();
            }
        }

        public void ReportAlarmAnimationSet(bool isPlaying)
        {
            if (AlarmAnimationSetAction != null)
            {
                AlarmAnimationSetAction.Invoke(isPlaying);
            }
        }

        public void ReportLaunchInit(Vector3 point)
        {
            if (LaunchInitAction != null)
            {
                LaunchInitAction.Invoke(point);
            }
        }

        public void ReportBirdLaunch(BulletType type)
        {
            if (BirdLaunchAction != null)
            {
                BirdLaunchAction.Invoke(type);
            }
        }

        public void ReportLevelProceed()
        {
            if (LevelProceedAction != null)
            {
                LevelProceedAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when animations of win level started to play
        /// </summary>
        public void ReportWinAnimationStart()
        {
            if (WinAnimationStartedAction != null)
            {
                WinAnimationStartedAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when player succeed in level
        /// </summary>
        public void ReportLevelWin()
        {
            if (LevelWinAction != null)
            {
                LevelWinAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when animation of level loose started to play
        /// </summary>
        public void ReportLoseAnimationStart()
        {
            if (LoseAnimationStartedAction != null)
            {
                LoseAnimationStartedAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when user choose to continue
        /// </summary>
        public void ReportLevelContinue()
        {
            // Raises LevelContinueAction, a plain delegate field declared further down, next to
            // BirdCollectedAction.
            if (LevelContinueAction != null)
            {
                LevelContinueAction.Invoke();    
            }
        }

        /// <summary>
        /// Gets invoked when player failed in level
        /// </summary>
        public void ReportLevelLose()
        {
            if (LevelLoseAction != null)
            {
                LevelLoseAction.Invoke();
            }
        }

        public Action BirdCollectedAction;

        public Action LevelContinueAction;

        public void ReportBirdCollected()
        {
            if (BirdCollectedAction != null)
            {
                BirdCollectedAction.Invoke();
            }
        }

        public void ReportBossActive(bool isActive)
        {
            if (BossActiveAction != null)
            {
                BossActiveAction.Invoke(isActive);
            }
        }

        public void ReportBossSpawn()
        {
            if (BossSpawnAction != null)
            {
                BossSpawnAction.Invoke();
            }
        }

        public void ReportBossDeath()
        {
            if (BossDeathAction != null)
            {
                BossDeathAction.Invoke();
            }
        }

        public void ReportZombieAction(GameElementZombie zombieReference)
        {
            if (BirdZombieAction != null)
            {
                BirdZombieAction.Invoke(zombieReference);
            }
        }

        public void ReportZombieEatAnimal()
        {
            if (ZombieEatAnimalAction != null)
            {
                ZombieEatAnimalAction.Invoke();
            }
        }

        public void ReportElectricBlowup()
        {
            if (BirdElectricBlowupAction != null)
            {
                BirdElectricBlowupAction.Invoke();
            }
        }

        public void ReportBirdIceUpdate()
        {
            if (BirdIceUpdateAction != null)
            {
                BirdIceUpdateAction.Invoke();
            }
        }

        public void ReportTornadoUpdate()
        {
            if (BirdTornadoUpdateAction != null)
            {
                BirdTornadoUpdateAction.Invoke();
            }
        }

        public void ReportTornadoBlowup()
        {
            if (BirdTornadoBlowupAction != null)
            {
                BirdTornadoBlowupAction.Invoke();
            }
        }

        public void ReportPowerupActive(BulletType type, bool isActive)
        {
            if (PowerupActiveAction != null)
            {
                PowerupActiveAction.Invoke(type, isActive);
            }
        }

        public void ReportPowerupMatch(BulletType type)
        {
            if (PowerupMatchAction != null)
            {
                PowerupMatchAction.Invoke(type);
            }
        }

        public void ReportPowerupStart(BulletType type)
        {
            if (PowerupStartAction != null)
            {
                PowerupStartAction.Invoke(type);
            }
        }

        /// <summary>
        /// Start and complete both carry a board offset. Callers pass the offset to each
        /// separately, so nothing here ties the two values together.
        /// </summary>
        public void ReportBoardMoveStart(float boardDy)
        {
            if (GameBoardMoveStart != null)
            {
                GameBoardMoveStart.Invoke(boardDy);
            }
        }

        public void ReportBoardMoveComplete(float boardDy)
        {
            if (GameBoardMoveComplete != null)
            {
                GameBoardMoveComplete.Invoke(boardDy);
            }
        }

        public void ReportSetPowerUp(PowerUpType val)
        {
            if (OnSetPowerUp != null)
            {
                // Calling the delegate directly is the same as Invoke. The null check above keeps
                // it from throwing when nothing is subscribed.
                OnSetPowerUp(val);
            }
        }

        /// <summary>
        /// Static, so it can be called without the singleton instance existing.
        /// </summary>
        public static void ReportActiveDarkBackground(bool val)
        {
            if (onActiveDarkBackground != null)
            {
                onActiveDarkBackground.Invoke(val);
            }
        }

        public static void ReportActiveBlockTouch(bool val)
        {
            // The flag is stored inverted and before listeners run. A handler of
            // onActiveBlockTouch therefore already sees the new gate: passing true stops Update's
            // input handling until a later call passes false.
            _isActiveTouch = !val;
            if (onActiveBlockTouch != null)
            {
                onActiveBlockTouch.Invoke(val);
            }
        }

        /// <summary>
        /// Unlike most Report methods, this one and the two below call other singletons directly
        /// instead of raising a delegate. They work no matter who subscribes.
        /// </summary>
        public void ReportInitUtilsInitiated()
        {
            Singleton<GameInitializationManager>.Instance.SetGameObjectPositions();
        }

        /// <summary>
        /// Reached from the material-loaded handler as well as from any direct caller. It asks
        /// GameUtils to set up its relative utilities.
        /// </summary>
        public void ReportPositioningComplete()
        {
            Singleton<GameUtils>.Instance.InitRelativeUtils();
        }

        /// <summary>
        /// The sight is initialized before the game board within this single call.
        /// </summary>
        public void ReportAllUtilsInitiated()
        {
            Singleton<GameSight>.Instance.InitSight();

            Singleton<GameBoardManager>.Instance.InitGameBoard();
        }

        /// <summary>
        /// Gets invoked when level had been loaded
        /// </summary>
        public void ReportLevelLoaded()
        {
            if (LevelLoadedAction != null)
            {
                LevelLoadedAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when game level ready to be played
        /// </summary>
        public void ReportLevelReady()
        {
            if (LevelReadyAction != null)
            {
                LevelReadyAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when level is complete: player, or enemy succeed in this level
        /// </summary>
        public void ReportLevelComplete()
        {
            if (LevelCompleteAction != null)
            {
                LevelCompleteAction.Invoke();
            }
        }

        /// <summary>
        /// Gets invoked when winning bonuses applied
        /// </summary>
        public void ReportBoostsApplied()
        {
            if (BoostsAppliedAction != null)
            {
                BoostsAppliedAction.Invoke();
            }
        }

        /// <summary>
        /// Unity message invoked on the object when the application gains or loses focus. The state
        /// is forwarded unchanged to ApplicationFocus subscribers.
        /// </summary>
        private void OnApplicationFocus(bool focused)
        {
            if (ApplicationFocus != null)
            {
                ApplicationFocus.Invoke(focused);
            }
        }

        /// <summary>
        /// Called when object was removed to clear memory.
        /// </summary>
        public override void Dispose()
        {
            // Setting a delegate to null drops all of its handlers at once, so subscribers are no
            // longer referenced from this manager through these members. The static events and the
            // static touch flag are not touched here.
            GameboardMouseDrag = null;
            GameboardMouseLBDown = null;
            GameboardMouseLBUp = null;
            GameboardMouseLBUpUnfiltered = null;
            LevelLoadedAction = null;
            LevelReadyAction = null;
            LevelCompleteAction = null;
            BoostsAppliedAction = null;
            BirdHitAction = null;
            WallHitAction = null;
            TopHelperHitAction = null;
            BirdAddAction = null;
            ChainProcessStartAction = null;
            ChainProcessCompleteAction = null;
            MatchChainProcessStartAction = null;
            ChainAnimationCompleteAction = null;
            BirdSwapAction = null;
            FirstNestBirdChangedAction = null;
            LaunchInitAction = null;
            BirdLaunchAction = null;
            GameBoardMoveStart = null;
            GameBoardMoveComplete = null;
            ShotCounterUpdatedAction = null;
            AlarmAnimationSetAction = null;
            WinAnimationStartedAction = null;
            LevelWinAction = null;
            LevelLoseAction = null;
            LevelProceedAction = null;
            LevelContinueAction = null;
            AnimalFreeAnimationAction = null;
            AnimalFreeAction = null;
            CageBreakAction = null;
            NestFreeAction = null;
            BossActiveAction = null;
            BossSpawnAction = null;
            BossDeathAction = null;
            BirdCollectedAction = null;
            BirdCollectAnimationAction = null;
            ApplicationFocus = null;

            // The base Dispose runs only after the handlers are cleared.
            base.Dispose();
        }
    }
}
