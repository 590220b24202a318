/*
 * Runs one bubble-shooter board: it builds the board from a loaded level, turns bullet and wall
 * hits into chains in a GameChainController, and decides win, continue or lose once those chains
 * finish. Hit and wall-hit events queue GameQueueItems, and ProcessGameQueue runs them one at a
 * time while _isBusy stays set; CheckGameState clears _isBusy once every scheduled chain type has
 * reported. Bird, simple-bird and objective counters (cages, animals, boss) rise as elements are
 * added and fall in RemoveBird, and the objective counter drives the win check on normal levels.
 * The first load fires a preliminary shot in pre-init mode and builds the real level only after
 * that shot's chains report back. Normal levels scroll the container with a tween coroutine, while
 * rotate levels hinge it to the nest element and spin it with torque.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using BubbleBirds5.Events;
using UnityEngine;

using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;

using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.PowerUps;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.RewardVideo.Controller;

using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Game.Birds.Special;
using BubbleBirds5.Model.Game.Boss;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Bundle;
using Game.GameElements;
using Melteria.Logger.Logic;
using Melteria.Logger.Logic.LogProvider;

using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
	public class GameBoardManager : CalveVel.Helpers.Singleton.Singleton<GameBoardManager>
	{
		#region Private properties

		/// <summary>
		/// Pending board operations in first-in, first-out order. AddActionItem appends,
		/// ProcessGameQueue takes index 0, and ResetVariables replaces the list on every reset.
		/// </summary>
		private List<GameQueueItem> _gameActionQueue;

		/// <summary>
		/// Hidden sprite used only by BgLoadingComplete. On the first background load it is shown
		/// and set to every sprite of every collection below, then hidden again.
		/// </summary>
		[SerializeField]
		private tk2dSprite _preloadSprite;

		/// <summary>
		/// Collections whose sprites are cycled through _preloadSprite once, the first time a
		/// background finishes loading.
		/// </summary>
		[SerializeField]
		private tk2dSpriteCollectionData[] _preloadSpriteCollection;

		/// <summary>
		/// Receives the loaded background texture. If loading fails, BgLoadingComplete gets null
		/// and the previous texture stays.
		/// </summary>
		[SerializeField]
		private UITexture _backgroundSprite;

		/// <summary>
		/// Builds and processes all chains. InitGameBoard registers one removal or update callback
		/// per chain type on it, and Dispose disposes it.
		/// </summary>
		[SerializeField]
		private GameChainController _chainController;

		/// <summary>
		/// Parent of the board container. SetGameBoardContainer falls back to this component's own
		/// GameObject when nothing is assigned.
		/// </summary>
		private GameObject _gameBoardObject;

		/// <summary>
		/// Holds every board element. SetGameBoardContainer recreates it, MoveGameBoard scrolls it
		/// on normal levels, and on rotate levels a HingeJoint2D lets it spin around the nest.
		/// </summary>
		private GameObject _gameBoardContainer;

		/// <summary>
		/// The container's Rigidbody2D, fetched after the HingeJoint2D is added. RotateGameBoard
		/// applies torque impulses to it.
		/// </summary>
		private Rigidbody2D _containerRigidBody2D;

		/// <summary>
		/// Count of objective elements: cages, animals and the boss. RemoveBird lowers it and
		/// clamps it at zero, and a normal level is won once it reaches zero.
		/// </summary>
		private int _itemCounter;

		/// <summary>
		/// Count of birds whose ActualType is BirdSimple. Raised in AddSimpleBird and SpawnBird,
		/// lowered in RemoveBird.
		/// </summary>
		private int _simpleBirdsCounter;

		/// <summary>
		/// Decides what LevelComplete does. When set, it reports the win; otherwise it waits for
		/// chains and may start the lose flow. DropRestBirds and PlayWinAnimation set it.
		/// </summary>
		private bool _startWinCoroutine;

		/// <summary>
		/// Limits MoveGameBoardSpeedUp to one speed-up per board move. MoveGameBoard clears it
		/// whenever a new tween starts.
		/// </summary>
		private bool _isAccelerated;

		/// <summary>
		/// Gate for MoveGameBoard. UpdateRow and BgLoadingComplete set it, and each move attempt
		/// that gets past the row-count check clears it.
		/// </summary>
		private bool _rowUpdated;

		/// <summary>
		/// Row count at the last board move. If the table still has this many rows after empty rows
		/// are removed, MoveGameBoard does nothing.
		/// </summary>
		private int _maxRow;

		/// <summary>
		/// Container Y where the current tween starts. MoveGameBoardSpeedUp re-bases it to the
		/// current Y.
		/// </summary>
		private float _boardInitY;

		/// <summary>
		/// Vertical offset the current tween should cover. Computed in MoveGameBoard, then scaled
		/// by MoveGameBoardSpeedUp.
		/// </summary>
		private float _boardTargetY;

		/// <summary>
		/// Last re-based progress fraction seen by SpeedBoardUpdate. MoveGameBoardSpeedUp adds it
		/// to _valueCoefficient.
		/// </summary>
		private float _currentValue;

		/// <summary>
		/// Tween progress already used up before each speed-up. SpeedBoardUpdate subtracts it so
		/// the re-based tween starts again from zero.
		/// </summary>
		private float _valueCoefficient;

		/// <summary>
		/// Absolute Y where the initial board move must stop. Set only when MoveGameBoard runs with
		/// initMove.
		/// </summary>
		private float _boardFinalY;

		/// <summary>
		/// Set by SpeedBoardUpdate when it clamps at _boardFinalY, which makes ValueToCoroutine
		/// leave its loop early.
		/// </summary>
		private bool _stopValueToCoroutine;

		/// <summary>
		/// Nest element at the centre of rotate levels. It is moved out of the container so it does
		/// not spin with the board; it stays null on levels without a nest.
		/// </summary>
		private GameElementNest _centerGameElement;
		/// <summary>
		/// Kinematic anchor whose Rigidbody2D the container's hinge connects to.
		/// ResetGameBoardContainer destroys it.
		/// </summary>
		private GameObject _gameBoardCenter;

		/// <summary>
		/// True while a dequeued item is being processed. ProcessGameQueue returns at once while it
		/// is set, so only one operation runs at a time.
		/// </summary>
		private bool _isBusy;

		/// <summary>
		/// Once a LevelWin item has been queued, AddActionItem rejects every later item until
		/// ResetVariables clears this flag.
		/// </summary>
		private bool _queueLock;

		/// <summary>
		/// Item currently being processed. ProcessGameQueue sets it to null when the queue is
		/// empty.
		/// </summary>
		private GameQueueItem _currentItem;

		/// <summary>
		/// Names of coroutines started through TryStartCoroutine. A name blocks a second start
		/// until the coroutine removes its own name when it finishes.
		/// </summary>
		private List<string> _startedCoroutine;

		/// <summary>
		/// Set when a shot lands, or when a tornado is blown up without a shot. CheckGameState
		/// clears it after reporting that the level can proceed, and ShootCounterUpdated clears it
		/// after moving the board.
		/// </summary>
		private bool _birdHitCalled;

		/// <summary>
		/// BirdsCounter as it was before the latest hit. CheckGameState compares against it to see
		/// whether the shot only added a bird.
		/// </summary>
		private int _previousBirdsCounter;

		/// <summary>
		/// Set by LoadLevel so that ReportLevelLoaded sends the restart-complete event exactly once
		/// for that load.
		/// </summary>
		private bool _levelRestart;

		/// <summary>
		/// Speed multiplier for the board tween. MoveGameBoardSpeedUp multiplies it by 4;
		/// ResetVariables and BgLoadingComplete set it back to 1.
		/// </summary>
		private float _boardMoveSpeed;

		/// <summary>
		/// Boss element on the board, or null when the level has none.
		/// </summary>
		private GameElementBoss _bossReference;

		/// <summary>
		/// Set once the first background has loaded or the first initial board move has completed.
		/// Nothing in this class clears it, so sprite preloading runs only on the first load.
		/// </summary>
		private bool _isInitied;

		/// <summary>
		/// Set on the first BgLoadingComplete call of a load. A second call for the same load only
		/// hides the loading overlay.
		/// </summary>
		private bool _bgReceived;
		
		/// <summary>
		/// True between the first level load and PostInitBullet. While it is set, AddSimpleBird
		/// remembers the bird it creates and CheckGameState hands control to PostInitBullet.
		/// </summary>
		private bool _preInitMode;
		/// <summary>
		/// Bird added to the board by the pre-init shot. PostInitBullet returns it to the pool.
		/// </summary>
		private GameElementBase _preinitBirdElement;

		/// <summary>
		/// Level held back while the pre-init shot runs. ProcessLoadedLevel clears it when it
		/// finishes.
		/// </summary>
		private Level _storedLevel;
		
		/// <summary>
		/// Once true, later level loads skip the pre-init shot and build the level at once.
		/// </summary>
		private bool _preInitComplete;
		/// <summary>
		/// Set when CheckGameState detects a win. After that, CheckGameState only frees the queue
		/// and keeps it running.
		/// </summary>
		private bool _winProcessStarted;
		/// <summary>
		/// Set by CheckLastAnimal. When true, CheckGameState leaves _isBusy set, so the queue stays
		/// paused.
		/// </summary>
		private bool _lastAnimalAnimationStart;

		/// <summary>
		/// Completion flags for the six chain types CheckGameState waits on: Matched, Blownup,
		/// Destroyed, PreModify, PostModify and Dropped. CheckGameState judges the game state only
		/// once all six are true, and every dequeue clears them.
		/// </summary>
		private Dictionary<GameChainConsts.ChainType, bool> _updateSceduleFlags = 
			new Dictionary<GameChainConsts.ChainType, bool>();

		/// <summary>
		/// Backing field for BirdsCounter. Only the setter's guard keeps it non-negative.
		/// </summary>
		private int _birdsCounter;
		private tk2dSpriteCollectionData _spriteCollectionInstance;

		// debug

		private CustomLogProvider _logger;

		/// <summary>
		/// When this filter allows logging for this class, AllChainsAreEmpty builds a detailed
		/// report of every chain it checks.
		/// </summary>
		private ILogFilter _logFilter;

		/// <summary>
		/// Location of the last processed level, starting at -1. ProcessLoadedLevel loads a new
		/// background only when the location ID changes.
		/// </summary>
		private int _currentLocation = -1;

		#endregion

		public int BirdsCounter
		{
			get
			{
				return _birdsCounter;
			}
			private set
			{
				// Negative values are ignored, so the count never goes below zero. For example, a
				// decrement from 0 tries to store -1 and the field stays 0.
				if (value >= 0)
				{
					_birdsCounter = value;
				}
			}
		}

		#region Callbacks

		/// <summary>
		/// Init variables before use of GameBoardManager
		/// </summary>
		public override void Init()
		{
			// Logger and filter are cached here because nearly every method, AllChainsAreEmpty
			// included, logs through them.
			_logger = CalveVel.Helpers.Singleton.PermanentSingleton<LoggerController>.Instance.Logger;
			_logFilter = CalveVel.Helpers.Singleton.PermanentSingleton<LoggerController>.Instance.LogFilter;
			base.Init();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initialize all components of a game bird board
		/// </summary>
		public void InitGameBoard()
		{
			CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Show("GameBoardManager", "InitGameBoard", true);

			// These handlers must be attached before the level load at the end of this method,
			// because the pre-init shot that load starts raises hit and chain events.
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdHitAction += ProcessBirdHit;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.WallHitAction += SetDestroyedBirds;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ChainBuildCompleteAction += ChainBuildComplete;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ShotCounterUpdatedAction += ShootCounterUpdated;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ChainProcessCompleteAction += ChainProcessCompleteCallback;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ChainAnimationCompleteAction += ChainAnimationCompleteCallback;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.AnimalFreeAnimationAction += CheckLastAnimal;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelWinAction += DisplayWinPopup;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelLoseAction += DisplayLosePopup;
            CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelContinueAction += DisplayContinuePopup;
			// Each callback runs once per element while its chain is processed. It removes or
			// updates that element, and once the last element of its pack is done it reports the
			// chain as complete.
			_chainController.Init();
			_chainController.StoreChainCallback((int) GameChainConsts.ChainType.Matched, RemoveMatchAndReport);
			_chainController.StoreChainCallback((int) GameChainConsts.ChainType.Blownup, RemoveBlowupAndReport);
			_chainController.StoreChainCallback((int) GameChainConsts.ChainType.Destroyed, RemoveDestroyAndReport);
			_chainController.StoreChainCallback((int) GameChainConsts.ChainType.Updated, UpdateAndReport);
			_chainController.StoreChainCallback((int) GameChainConsts.ChainType.ModifyCloudType1, ModifyType1AndReport);
			_chainController.StoreChainCallback((int) GameChainConsts.ChainType.ModifyCloudType2, ModifyType2AndReport);
			_chainController.StoreChainCallback((int) GameChainConsts.ChainType.Dropped, DropAndCheck);

			// ResetVariables also subscribes MoveGameBoardSpeedUp, which stays attached until the
			// first initial board move completes.
			ResetVariables();
			// On the first call this takes the pre-init path in LevelLoadedCallback. Later loads
			// go straight to ProcessLoadedLevel.
			LevelLoadedCallback(CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel);
		}

		/// <summary>
		/// Getter for GameObject with a GameChainController script attached
		/// </summary>
		/// <returns></returns>
		public GameChainController GetChainController()
		{
			return _chainController;
		}

		/// <summary>
		/// Destroys the old nest and container, then creates an empty container at the local origin
		/// under _gameBoardObject. It must run before ProcessLoadedLevel, which positions the
		/// container and adds the hinge to it.
		/// </summary>
		public void SetGameBoardContainer()
		{
			// Clear data
			if (_centerGameElement != null)
			{
				Destroy(_centerGameElement.gameObject);
			}
			if (_gameBoardContainer != null)
			{
				Destroy(_gameBoardContainer);
			}

			_gameBoardContainer = new GameObject {name = "GameBoardContainer", tag = "GameBoard"};

			if (_gameBoardObject == null)
			{
				_gameBoardObject = gameObject;
			}

			_gameBoardContainer.transform.parent = _gameBoardObject.transform;
			_gameBoardContainer.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Restarts or continues a level. It spends one energy, resets shots and scores, returns
		/// colored birds to the pool and clears state, then asks LevelController to load.
		/// isCompleted picks between the "continue" and "restart" tags passed to that load.
		/// </summary>
		public void LoadLevel(LevelFileData level, bool isCompleted)
		{
			CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Show("GameBoardManager", "LoadLevel", true);
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelRestartInit();
			CalveVel.Helpers.Singleton.PermanentSingleton<EnergyController>.Instance.Energy--;
			CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.ResetShotCounter();
			CalveVel.Helpers.Singleton.Singleton<GameViewController>.Instance.View.GameTopView.ResetScores();
			// Must run before ResetVariables, because ResetVariables resets the GameBoardTable
			// rows that this pass reads to find birds to pool.
			ResetGameBoardContainer();
			ResetVariables();
			_levelRestart = true;
			CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.LoadLevel(level.LevelID, level.GetLevelNumber(), LevelLoadedCallback, string.Empty, isCompleted? "continue" : "restart");
		}

		/// <summary>
		/// Creates a colored bird through the factory and registers it with GameUtils. Both
		/// counters rise only when AddGameElement returns non-null. Rotate levels attach a
		/// BirdRotateBlock initialised with true, and in pre-init mode the bird is kept so
		/// PostInitBullet can remove it.
		/// </summary>
		public void AddSimpleBird(GameBoardPoint point, Color birdColor, Dictionary<GameComponentType, IComponentParams> modifiers)
		{
			GameElementColored newElement = CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(ElementType.BirdSimple) as GameElementColored;
			if (newElement != null)
			{
				newElement.Init(point, ElementType.BirdSimple, modifiers);
				newElement.SetBirdColor(birdColor);
				if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(newElement, ElementType.BirdSimple) != null) 
				{
					BirdsCounter++;
					_simpleBirdsCounter++;
				}

				if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
				{
					newElement.gameObject.AddComponent<BirdRotateBlock>().Init(true);
				}
				
				if (_preInitMode)
				{
					_preinitBirdElement = newElement;
				}
			}
			else
			{
				_logger.LogError(this, $"Unable to add {birdColor} bird at {point.X}, {point.Y} with {modifiers.Count} modifiers");
			}
		}

		/// <summary>
		/// Creates an element mid-game and plays its Spawn animation. elementParam is the colour
		/// for simple birds and medics and the start count for zombies. Unlike AddSimpleBird, this
		/// adds no BirdRotateBlock and keeps no pre-init reference.
		/// </summary>
		public void SpawnBird(GameBoardPoint point, ElementType type, int elementParam, Dictionary<GameComponentType, IComponentParams> modifiers = null)
		{
			if (type == ElementType.BirdSimple)
			{
				GameElementColored newElement = CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(ElementType.BirdSimple) as GameElementColored;
				if (newElement != null)
				{
					newElement.Init(point, ElementType.BirdSimple, modifiers);
					newElement.SetBirdColor((Color) elementParam);
					if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(newElement, ElementType.BirdSimple) != null) 
					{
						BirdsCounter++;
						_simpleBirdsCounter++;
					}
					
					newElement.StartAnim((int)BirdAnimations.Spawn);
				}
				else
				{
					_logger.LogError(this, $"Unable to spawn {(Color) elementParam} bird at {point.X}, {point.Y} with {modifiers.Count} modifiers");
				}
			}
			else
			{
				GameElementBase newElement = CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(type);
				// Zombies take elementParam as their start count and true as the third argument,
				// the argument AddSimpleElement fills from ZombieType.Full.
				if (type == ElementType.BirdZombie)
				{
					((GameElementZombie) newElement).Init(point, elementParam, true, null);
				}
				else if (type == ElementType.BirdIce)
				{
					((GameElementIce) newElement).Init(point, modifiers);
				}
				else
				{
					newElement.Init(point, type, modifiers);
				}

				// Spawned medics get their colour from elementParam and the fixed
				// GameConsts.MedicPower, not a per-level power.
				if (type == ElementType.BirdMedic)
				{
					((GameElementMedic) newElement).SetBirdColor((Color) elementParam);
					((GameElementMedic) newElement).SetPower(GameConsts.MedicPower);
				}

				if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(newElement, type) != null) 
				{
					BirdsCounter++;
				}
				
				// Only animated elements can play the Spawn animation; any other element is just
				// placed.
				GameElementAnimated animatedElement = newElement as GameElementAnimated;
				if (animatedElement != null)
				{
					animatedElement.StartAnim((int)BirdAnimations.Spawn);
				}
			}
		}

		/// <summary>
		/// Marks the element at hitPoint as a Blownup candidate and turns off its collider so it
		/// cannot be hit again. Complex elements are registered by their Center cell, and the boss
		/// cell by _bossReference.Center. It then queues BirdBlowup and runs the queue only when
		/// processQueue is true.
		/// </summary>
		public void SetBlowupBirds(GameBoardPoint hitPoint, bool processQueue)
		{
            // The table cell is checked for the boss type first. The boss is reached through
            // _bossReference, not through the GameUtils lookup used for other elements.
            if (CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(hitPoint.X).GetElement(hitPoint.Y).Type != ElementType.BossX7)
            {
				GameElementBase currentElement = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(hitPoint);

				if (currentElement is GameElementComplex)
				{
					currentElement.IsColliderEnable = false;
					_chainController.ChainUtils.AddCandidateElement(CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(hitPoint).Center, (int)GameChainConsts.ChainType.Blownup);
				}
				else
				{
					_chainController.ChainUtils.AddCandidateElement(hitPoint, (int)GameChainConsts.ChainType.Blownup);
					currentElement.IsColliderEnable = false;
                }
            }
            else
            {
				_bossReference.IsColliderEnable = false;
				_chainController.ChainUtils.AddCandidateElement(_bossReference.Center, (int)GameChainConsts.ChainType.Blownup);
			}

			AddActionItem(new GameQueueItem(GameQueueItem.GameOperationType.BirdBlowup));

			if (processQueue)
			{
				ProcessGameQueue();
			}
		}

		/// <summary>
		/// hitPoint is ignored. The boss joins the Updated chain only while it has more than one
		/// heal point; with exactly one point left, nothing is queued here.
		/// </summary>
		public void SetUpdateBird(GameBoardPoint hitPoint)
		{
			if (_bossReference.GetHealPoints() > 1)
			{
				_chainController.ChainUtils.AddChainElement(_bossReference.Center, (int)GameChainConsts.ChainType.Updated);
				_bossReference.State = ElementState.Updated;
			}
		}
		
		/// <summary>
		/// Only sets the flag. The board actually moves on the next UpdateGameBoardPosition call.
		/// </summary>
		public void UpdateRow()
		{
			_rowUpdated = true;
		}
		
		/// <summary>
		/// Only Normal levels scroll; rotate levels move by torque instead.
		/// </summary>
		public void UpdateGameBoardPosition(bool initMove = false)
		{
			if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal)
			{
				MoveGameBoard(initMove);
			}
		}

		public GameElementBoss GetBossReference()
		{
			return _bossReference;
		}

		public GameElementNest GetCenterGameElement()
		{
			return _centerGameElement;
		}

		public int GetBirdsCounter()
		{
			return BirdsCounter;
		}

		public int GetSimpleBirdsCounter()
		{
			return _simpleBirdsCounter;
		}

		public GameObject GetGameBoardContainer()
		{
			return _gameBoardContainer;
		}
		
		/// <summary>
		/// Debug helper that forces a win. It blows up every element touching the nest on rotate
		/// levels, or every element in row 0 otherwise. Each SetBlowupBirds call queues its own
		/// BirdBlowup item, and one more is queued before the queue runs.
		/// </summary>
		public void TestWin()
		{
			_logger.Log(this, "=========Level WIN=======");
			if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
			{
				// Occupied cells at radius 1 around the nest that are in the Default state.
				List<GameBoardPoint> destroyedPoints = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetOccupiedPositions(_centerGameElement.Center, ElementState.Default, false, 1);

				foreach (GameBoardPoint point in destroyedPoints)
				{
					if (point != null)
					{
						SetBlowupBirds(point, false);
					}
				}
			}
			else
			{
				GameBoardRow row = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(0);

				for (int i = 0; i < GameConsts.RowLength; i++)
				{
					GameElementBase element = row.GetElement(i);

					if (element != null)
					{
						SetBlowupBirds(element.Center, false);
					}
				}
			}

			AddActionItem(new GameQueueItem(GameQueueItem.GameOperationType.BirdBlowup));

			ProcessGameQueue();
		}

		/// <summary>
		/// Debug helper that removes shots, five by default, through the same AddCounter call used
		/// for in-game changes.
		/// </summary>
		public void TestShotReduce(int val = -5)
		{
			CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(val, true, false);
		}

		#endregion

		#region IDispose methods

		/// <summary>
		/// Unsubscribes handlers only while a GameEventManager instance exists. The chain
		/// controller is disposed either way.
		/// </summary>
		public override void Dispose()
		{
			if (CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance != null)
			{
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdHitAction -= ProcessBirdHit;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.GameboardMouseLBUp -= MoveGameBoardSpeedUp;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ChainProcessCompleteAction -= ChainProcessCompleteCallback;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ChainAnimationCompleteAction -= ChainAnimationCompleteCallback;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.AnimalFreeAnimationAction -= CheckLastAnimal;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdLaunchAction -= UpdateShootCounter;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelWinAction -= DisplayWinPopup;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelLoseAction -= DisplayLosePopup;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.GameBoardMoveComplete -= UpdateInitialBoardPosition;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ShotCounterUpdatedAction -= ShootCounterUpdated;
			}

			_chainController.Dispose();
			base.Dispose();
		}

		#endregion

		private GameObject _endLine;

		/// <summary>
		/// Creates the end line on first use. On non-rotate levels it is parented to the container
		/// so it scrolls with the board; on rotate levels it is parented to the walls' attach
		/// point. The local transform is reset after reparenting so the line sits exactly on its
		/// new parent.
		/// </summary>
		private void UpdateShowEndLine()
		{
			if (_endLine == null) {
				_endLine = CreateEndLine ();
				_endLine.SetActive (true);
			}

			bool lose = false;
			if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type != LevelType.Rotate)
			{
				lose = true;
			}


			if (lose) {
				_endLine.transform.SetParent (_gameBoardContainer.transform);
			} else{ 
				_endLine.transform.SetParent (CalveVel.Helpers.Singleton.Singleton<WallsController>.Instance.PointAttachEndLine);
			}
			_endLine.transform.localScale = Vector3.one;
			_endLine.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Instantiates the Game/EndLine prefab from Resources under this transform. Returns null
		/// when the prefab cannot be loaded.
		/// </summary>
		private GameObject CreateEndLine(){
			GameObject endLine = null;
			UnityEngine.Object temp = Resources.Load ("Game/EndLine");
			if (temp != null) {
				endLine = Instantiate (temp, (transform)) as GameObject;
			}
			return endLine;
		}

		/// <summary>
		/// Reset variables to init state for correct game board init
		/// </summary>
		private void ResetVariables()
		{
			// A new list, so any items queued for the previous level are dropped.
			_gameActionQueue = new List<GameQueueItem>();
			CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.ResetGameBoard();
			CalveVel.Helpers.Singleton.Singleton<ScoreManager>.Instance.ResetScoreManager();
			_isBusy = false;
			_queueLock = false;
			ResetUpdateScheduleFlags();
			_maxRow = 0;
			_bossReference = null;

			_currentValue = 0;
			_valueCoefficient = 0;
			_boardMoveSpeed = 1f;
			// Added on every reset. UpdateInitialBoardPosition removes it after the first initial
			// move.
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.GameboardMouseLBUp += MoveGameBoardSpeedUp;

			_startedCoroutine = new List<string>();

			_startWinCoroutine = false;

			_itemCounter = 0;
			BirdsCounter = 0;
			_simpleBirdsCounter = 0;

			_rowUpdated = false;
			_boardInitY = 0;
			_boardTargetY = 0;
			_boardFinalY = 0;

			_currentItem = null;
			_birdHitCalled = false;
			_previousBirdsCounter = 0;
			_winProcessStarted = false;
			_lastAnimalAnimationStart = false;
		}

		/// <summary>
		/// Updated and the ModifyCloud chain types have no flag here, so CheckGameState returns
		/// early when they report.
		/// </summary>
		private void ResetUpdateScheduleFlags()
		{
			_updateSceduleFlags[GameChainConsts.ChainType.Matched] = false;
			_updateSceduleFlags[GameChainConsts.ChainType.Blownup] = false;
			_updateSceduleFlags[GameChainConsts.ChainType.Destroyed] = false;
			_updateSceduleFlags[GameChainConsts.ChainType.PreModify] = false;
			_updateSceduleFlags[GameChainConsts.ChainType.PostModify] = false;
			_updateSceduleFlags[GameChainConsts.ChainType.Dropped] = false;
		}

		/// <summary>
		/// Destroys the hinge anchor and returns every BirdColored element, with its modifiers
		/// reset, to the pool. Other element types are left as they are. Each row is read for
		/// GameConsts.RowLength entries.
		/// </summary>
		private void ResetGameBoardContainer()
		{
			if (_gameBoardCenter != null)
			{
				Destroy(_gameBoardCenter);
			}

			for (int i = 0; i < CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetRowsCount(); i++)
			{
				GameBoardRow row = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(i);

				if (row != null)
				{
					List<GameElementBase> targetRow = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(i).GetWholeRow();
					for (int j = 0; j < GameConsts.RowLength; j++)
					{
						GameElementBase element = targetRow[j];
						if (element != null && element is BirdColored)
						{
							element.ResetModifiers();
							CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Instance.ReturnToPool(element);
						}
					}
				}
			}
		}

		/// <summary>
		/// On the first load, the level is stored and pre-init mode starts. The launch and continue
		/// handlers are detached so the pre-init shot neither spends a shot nor opens the continue
		/// popup; PostInitBullet attaches them again.
		/// </summary>
		private void LevelLoadedCallback(Level result)
		{
			if (_preInitComplete)
			{
				ProcessLoadedLevel(result);
			}
			else
			{
				_storedLevel = result;
				_preInitMode = true;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdLaunchAction -= UpdateShootCounter;
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelContinueAction -= DisplayContinuePopup;
				StartCoroutine(PreinitBullet());
			}
		}

		/// <summary>
		/// Prepares the sight, waits one frame, then launches a bullet from nest position 0 with an
		/// empty path. The hit and chains from this shot end in CheckGameState, which calls
		/// PostInitBullet.
		/// </summary>
		private IEnumerator PreinitBullet()
		{
			CalveVel.Helpers.Singleton.Singleton<GameSight>.Instance.SightPreinit();
			yield return new WaitForEndOfFrame();
			CalveVel.Helpers.Singleton.Singleton<GameSight>.Instance.SightPreinitComplete();
			CalveVel.Helpers.Singleton.Singleton<BirdBulletController>.Instance.Launch(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBirdPosition(0), 0, new List<Vector3>(), true);
		}

		/// <summary>
		/// Ends pre-init. It drops queued items, hides the simple bullet trail, returns the bird
		/// the shot added, attaches the launch and continue handlers again, and builds the stored
		/// level.
		/// </summary>
		private void PostInitBullet()
		{
			ClearGameQueue();
			ParticleSystem rainbowPfx = CalveVel.Helpers.Singleton.Singleton<BulletEffectManager>.Instance.GetParticleSystem(BulletEffectManager.AnimationType.Simple);
			rainbowPfx.transform.parent.gameObject.SetActive(false);
			rainbowPfx.Stop();
			
			if (_preinitBirdElement != null)
			{
				CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Instance.ReturnToPool(_preinitBirdElement);
			}
			
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdLaunchAction += UpdateShootCounter;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelContinueAction += DisplayContinuePopup;
			_preInitMode = false;
			_preInitComplete = true;
			ProcessLoadedLevel(_storedLevel);
		}
		
		/// <summary>
		/// Builds a loaded level. It sets the current level and rotate mode, creates an element for
		/// each level entry, sets the counters and shots, loads the background when the location
		/// changes, and logs analytics. A null level is only logged, but the loading overlay is
		/// hidden in both cases.
		/// </summary>
		private void ProcessLoadedLevel(Level result)
		{
			if (result != null)
			{
				int levelNumber = result.LevelNumber;
				LocationStaticData locationData = LocationDataBase.Instance.GetLocationStaticDataByLevel(levelNumber);
				CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.ResetAvailableColors();
				// Compared before _currentLocation is overwritten. A match means the current
				// background can stay.
				bool isSameLocation = _currentLocation == locationData.LocationID;
				_currentLocation = locationData.LocationID;
				CalveVel.Helpers.Singleton.Singleton<GameAudioManager>.Instance.LoadResources(_currentLocation);
				CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel = result;
				CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.SetLevelRotate(CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate);
				CalveVel.Helpers.Singleton.Singleton<GameInitializationManager>.Instance.ReinitLowerPart();
				_itemCounter = 0;

				// Each level entry is matched by its model type. Cages, animals and the boss also
				// count toward _itemCounter, the win objective for normal levels.
				foreach (IGameBoardElement element in CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Board.GetElements(true))
				{
					if (element is ColorBird)
					{
						AddSimpleBird((element as ColorBird).Center, (element as ColorBird).Color, element.Modifiers);
					}
					else if (element is ElectricBird)
					{
						AddSimpleElement(element, ElementType.BirdLightning, element.Modifiers);
					}
					else if (element is ZombieBird)
					{
						AddSimpleElement(element, ElementType.BirdZombie, element.Modifiers);
					}
					else if (element is MetalBird)
					{
						AddSimpleElement(element, ElementType.BirdMetal, element.Modifiers);
					}
					else if (element is SpikeBird)
					{
						AddSimpleElement(element, ElementType.BirdSpike, element.Modifiers);
					}
					else if (element is BirdMedic)
					{
						AddSimpleElement(element, ElementType.BirdMedic, element.Modifiers);
					}
					else if (element is FrozenBird)
					{
						AddSimpleElement(element, ElementType.BirdIce, element.Modifiers);
					}
					else if (element is TornadoBird)
					{
						AddSimpleElement(element, ElementType.BirdTornado, element.Modifiers);
					}
					else if (element is BirdCage)
					{
						AddSimpleElement(element, ElementType.BirdCaged, element.Modifiers);
						_itemCounter++;
					}
					else if (element is BirdNest)
					{
						// Integer arithmetic: the height between the top bound and the launch area
						// above the nest, divided by CellWidth and halved, gives the row the nest
						// should sit at. Both divisions truncate.
						int centerHeight = (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetTopBound() - (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetBottomBound() - GameConsts.BirdCollectorMargin + GameConsts.NestYPosition + GameConsts.MinLaunchHeight)) / GameConsts.CellWidth / 2;
						_centerGameElement = (GameElementNest) AddSimpleElement(element as BirdNest, ElementType.BirdNest, element.Modifiers);
						_centerGameElement.InitAnimation();
						// Place center of board under center element
						_gameBoardContainer.transform.position = new Vector3(CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetCameraResolution(false).x / 46, _gameBoardContainer.transform.position.y + (_centerGameElement.Center.X - centerHeight + 1) * GameConsts.CellWidth, _gameBoardContainer.transform.position.z);
						_gameBoardCenter = new GameObject("GameBoardCenter");
						_gameBoardCenter.transform.parent = _gameBoardContainer.transform.parent;
						if (_centerGameElement != null)
						{
							_gameBoardCenter.transform.position =
								CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.PointToCoords(_centerGameElement.Center, true);

							// A zero-gravity kinematic body anchors the hinge, so the container
							// can only turn around the nest's local position and does not drift.
							Rigidbody2D rigidBody = _gameBoardCenter.AddComponent<Rigidbody2D>();
							rigidBody.gravityScale = 0;
							rigidBody.isKinematic = true;
							HingeJoint2D hingeJoint = _gameBoardContainer.AddComponent<HingeJoint2D>();
							hingeJoint.connectedBody = rigidBody;
							hingeJoint.anchor = new Vector2(_centerGameElement.transform.localPosition.x, _centerGameElement.transform.localPosition.y);
							// The nest leaves the container so it stays still while the board
							// spins. The z shift cancels the container's z offset.
							_centerGameElement.transform.parent = _gameBoardContainer.transform.parent;
							_centerGameElement.transform.position += new Vector3(0, 0, -1f*_gameBoardContainer.transform.position.z);
						}

						// This is the Rigidbody2D that comes with the HingeJoint2D added above. An
						// angular drag of 3 slows each torque spin down over time.
						_containerRigidBody2D = _gameBoardContainer.GetComponent<Rigidbody2D>();
						_containerRigidBody2D.gravityScale = 0;
						_containerRigidBody2D.angularDrag = 3;
						// Returns the BirdRotateBlock that AddSimpleElement adds to elements on
						// rotate levels. The block receives the container body to rotate with.
						_centerGameElement.GetComponent<BirdRotateBlock>().AssignCenter(_containerRigidBody2D);
						_centerGameElement.transform.position += new Vector3(0, 0,-5);
					}
					else if (element is Animal)
					{
						AddAnimal(element as Animal);
						_itemCounter++;
					}
					else if (element is Boss)
					{
						AddBoss(element as Boss);
						_itemCounter++;
					}
					else if (element is Flower)
					{
						AddSimpleElement(element, ElementType.Flower, element.Modifiers);
					}
					else
					{
						_logger.Log(this, "GameBoardManager LevelLoadedCallback ERROR! Unknown element");
					}
				}

				// Overwrites the per-element increments with the level's total element count. For
				// example, 40 entries with one failed add count 39 during the loop, and 40 after
				// this line.
				BirdsCounter = CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Board.GetElements(true).Count();
				// Adds the level's ball count to the shot counter that LoadLevel reset.
				CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.BallsCount, true, false);

				if (isSameLocation)
				{
					ReportLevelLoaded();
				}
				else
				{
					// Location 1 loads its background from Resources and other locations from an
					// asset bundle. The loader stays visible until BgLoadingComplete hides it.
					_bgReceived = false;
					CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Show($"{this}_bgReceived", "ProcessLoadedLevel", true);
					string bgName = CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Background.Name.ToLower();
					if (locationData.LocationID != 1)
					{
						CalveVel.Helpers.Singleton.PermanentSingleton<AssetBundleLoader>.Instance.LoadAsset(
							new RequestLoadAsset<Texture>(bgName, bgName, BgLoadingComplete, FailLoadBg));
					}
					else
					{
						GetBackgroundFromResouces(bgName, BgLoadingComplete);
					}
				}
				int totalBalls = CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.BallsCount;
				int totalBoards = CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Board.GetElements(true).Count();
				
				CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogLevelStarted(CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.ReasongOfLevelLoading,
					totalBoards, totalBalls);
			}
			else
			{
				_logger.Log(this, "GameBoardManager LevelLoadedCallback ERROR! LevelLoadedCallback result == null");
			}
			// _storedLevel is cleared so a later call does not reuse the level held during
			// pre-init.
			CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Hide("GameBoardManager", "ProcessLoadedLevel");
			_storedLevel = null;
		}
		
		/// <summary>
		/// Loads Textures/Backgrounds/&lt;bgName&gt;. If the texture or callback is missing, it
		/// only logs an exception, so this path never reaches ReportLevelLoaded.
		/// </summary>
		private void GetBackgroundFromResouces(string bgName, Action<Texture, object> onLoadTexture)
		{
			string path = $"Textures/Backgrounds/{bgName}";
			Texture imgBg = Resources.Load<Texture>(path);
			if (onLoadTexture != null && imgBg != null)
			{
				onLoadTexture(imgBg, null);
			}
			else
			{
				_logger.LogException(this, $"Unable to load {path} icon from Resurces!");
			}
		}

		/// <summary>
		/// A failed bundle load still finishes the level load with a null texture, so the previous
		/// background stays.
		/// </summary>
		private void FailLoadBg(FailRequestLoad err)
		{
			_logger.Log(this, $"GameBoardManager {err.msgError}");
			BgLoadingComplete(null, null);
		}
		
		/// <summary>
		/// Sets _rowUpdated and resets the speed so the first board move after loading runs at
		/// normal speed. On the first call of a load, it applies the texture and continues to
		/// ReportLevelLoaded; a repeat call only hides the overlay.
		/// </summary>
		private void BgLoadingComplete(Texture loadedTexture, object data)
		{
			_rowUpdated = true;
			_boardMoveSpeed = 1f;
			if (_bgReceived)
			{
				CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Hide($"{this}_bgReceived", "BgLoadingComplete");
				return;
			}
			_bgReceived = true;
			if (loadedTexture != null)
			{
				_backgroundSprite.mainTexture = loadedTexture;	
			}

			if (!_isInitied)
			{
				_preloadSprite.gameObject.SetActive(true);
				// Sets the hidden sprite to every index of every collection, one after another.
				// This runs only before _isInitied is first set.
				for (int j = 0, couterJ = _preloadSpriteCollection.Length; j < couterJ; j++)
				{
					for (int k = 0, couterK = _preloadSpriteCollection[j].Count; k < couterK; k++)
					{
						_preloadSprite.SetSprite(_preloadSpriteCollection[j], k);
					}
				}

				_isInitied = true;
				_preloadSprite.gameObject.SetActive(false);
			}
			CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Hide($"{this}_bgReceived", "BgLoadingComplete");
			ReportLevelLoaded();
		}
		
		/// <summary>
		/// Sends restart-complete once when this load came from LoadLevel, reports the round start
		/// and level loaded, then waits for the loading overlay to close. If it is already hidden,
		/// LoadingFinished runs immediately.
		/// </summary>
		private void ReportLevelLoaded()
		{
			if (_levelRestart)
			{
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelRestartComplete();
				_levelRestart = false;
			}
			GEvents.Report(new GE_Game.StartRoundGame(), null);
            CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelLoaded();
			GEvents.AddListener<GE_Common.ChangeShowLoading>(OnChangeLoadingState);
			if (!CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Showed)
			{
				LoadingFinished(false);
			}
		}
		
		private void OnChangeLoadingState(GE_Common.ChangeShowLoading data)
		{
			LoadingFinished(data.isShow);
		}

		/// <summary>
		/// Runs only once the overlay is hidden, and removes its own listener so it runs once per
		/// load. Normal levels wait for the initial scroll to complete; other levels finish at once
		/// using the current container Y.
		/// </summary>
		private void LoadingFinished(bool isShowLoading)
		{
			if (!isShowLoading)
			{
				UpdateShowEndLine();
				GEvents.RemoveListener<GE_Common.ChangeShowLoading>(OnChangeLoadingState);
				if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal)
				{
					CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.GameBoardMoveComplete += UpdateInitialBoardPosition;
					UpdateGameBoardPosition(true);
				}
				else
				{
					UpdateInitialBoardPosition(_gameBoardContainer.transform.position.y);
				}
			}
		}

		/// <summary>
		/// Creates, initialises and registers a non-simple element from level data. It returns the
		/// registered element, or null, and raises BirdsCounter only when registration succeeds.
		/// Cages, medics and flowers receive their colour, and medics their power, from the level
		/// model.
		/// </summary>
		private GameElementBase AddSimpleElement(IGameBoardElement element, ElementType type, Dictionary<GameComponentType, IComponentParams> modifiers)
		{
			GameElementBase newElement = CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(type);
			if (type == ElementType.BirdZombie)
			{
				((GameElementZombie) newElement).Init(element.Center, ((ZombieBird) element).StartCount, ((ZombieBird) element).Type == ZombieBird.ZombieType.Full, null);
			}
			if (type == ElementType.BirdIce)
			{
				((GameElementIce) newElement).Init(element.Center, modifiers);
			}
			else
			{
				newElement.Init(element.Center, type, modifiers);
			}

			if (type == ElementType.BirdCaged)
			{
				((GameElementCage) newElement).SetBirdColor(((BirdCage) element).Color);
			}
			else if (type == ElementType.BirdMedic)
			{
				((GameElementMedic) newElement).SetBirdColor(((BirdMedic) element).Color);
				((GameElementMedic) newElement).SetPower(((BirdMedic) element).Power);
			}
			else if (type == ElementType.Flower)
			{
				((GameElementFlower) newElement).SetBirdColor(((Flower) element).Color);
			}

			newElement = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(newElement, type);
			if (newElement != null)
			{
				BirdsCounter++;

				if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
				{
					newElement.gameObject.AddComponent<BirdRotateBlock>().Init(false);
				}
			}

			return newElement;
		}

		private void AddAnimal(Animal newAnimal)
		{
			// The element type is found by offset: Size is added to Animal1. For example, Size 2
			// gives the member two places after Animal1. RemoveBird detects animals by the same
			// Animal1 to Animal3 range.
			ElementType elementType = ElementType.Animal1 + (int) newAnimal.Size;
			GameElementAnimal animalElement = (GameElementAnimal) CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(elementType, (int) newAnimal.Type);
			animalElement.Init(newAnimal.Center, newAnimal.GetSelfCoordinates(), elementType, newAnimal.Type, newAnimal.Modifiers);

			if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(animalElement, elementType) != null)
			{
				BirdsCounter++;
			}
		}

		/// <summary>
		/// The boss takes its health, three spawn settings, maximum colour and cells from the level
		/// model. The reference is replaced by what AddGameElement returns, and BirdsCounter rises
		/// whether or not that result is null.
		/// </summary>
		private void AddBoss(Boss boss)
		{
			_bossReference = CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(ElementType.BossX7) as GameElementBoss;
			if (_bossReference != null)
			{
				_bossReference.Init(boss.HealthPoints, new DataBossSpawn[] {boss.SpawnBirds1, boss.SpawnBirds2, boss.SpawnBirds3}, boss.MaxColor, boss.Center, boss.GetSelfCoordinates(), null);
				_bossReference = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(_bossReference, ElementType.BossX7) as GameElementBoss;
				BirdsCounter++;
			}
			else
			{
				_logger.Log(this, "Unable to add boss element");
			}
		}

		private void ProcessBirdHit(global::Game.GameObjects.IBirdHitParams hitParams)
		{
			_logger.Log(this, "<color=red>+++++++++++++++++++++++</color>");

			// Store previous counter value to compare it after the current shot is completed
			_previousBirdsCounter = BirdsCounter;

			// Spins a rotate level around the nest, using the bullet's landing cell for direction.
			// It does nothing on other levels or when there is no landing cell.
			RotateGameBoard(hitParams.BulletPoint);
			_birdHitCalled = true;
			// Proceed Logic
			bool isLevelRotate = (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate);
			
			// All bullet effects below need a hit cell. Without one, no new element is placed.
			if (hitParams.HitPoint != null){
				// A fire bullet on a rotate level adds a second torque, aimed from the nest
				// towards the bullet's position.
				if (isLevelRotate && hitParams.Type == BulletType.TypeFire)
				{
					Vector2 normalVector = hitParams.BulletPosition - (Vector2)_centerGameElement.transform.position;
					RotateGameBoard(normalVector.normalized);
				}
				else if (hitParams.Type == BulletType.TypeRainbow)
				{
					GameElementBase newElement = CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(ElementType.BirdRainbow);
					((GameElementRainbow) newElement).Init(hitParams.BulletPoint, CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(hitParams.HitPoint));
					CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(newElement, ElementType.BirdRainbow);
					if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
					{
						newElement.gameObject.AddComponent<BirdRotateBlock>().Init(true);
					}

					BirdsCounter++;
				}
				else if (hitParams.Type < BulletType.TypeFire)
				{
					// An X above -1 marks a real board cell. A tornado hit turns the tornado's
					// animator and adds the tornado to the Updated chain instead of placing the
					// bullet as a bird.
					if (hitParams.HitPoint.X > -1 && CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(hitParams.HitPoint).Type == ElementType.BirdTornado)
					{
						Vector2 tornadoCoords = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.PointToCoords(hitParams.HitPoint, true);
						GameElementTornado tornado = (GameElementTornado) CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(hitParams.HitPoint);
						tornado.ReInitAnimator(new TornadoAnimator.InitDataAnim()
						{
							ContainerRotation = 57.29578f * Mathf.Atan((tornadoCoords.y-hitParams.BulletPosition.y)/(tornadoCoords.x-hitParams.BulletPosition.x))-(tornadoCoords.x-hitParams.BulletPosition.x)/Mathf.Abs(tornadoCoords.x-hitParams.BulletPosition.x)*90f,
							BirdRotation = CalveVel.Helpers.Singleton.Singleton<BirdBulletController>.Instance.gameObject.transform.rotation.eulerAngles.z,
							BirdColor = (Color) hitParams.Type
						});
						_chainController.ChainUtils.AddChainElement(hitParams.HitPoint, (int) GameChainConsts.ChainType.Updated);
					}
					else
					{
						// Need this for proper replacing position
						if (hitParams.BulletPoint == null)
						{
							hitParams.BulletPoint = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetNearestPoint(hitParams.BulletPosition, hitParams.HitPoint);
						}

						// Add bird
						AddSimpleBird(hitParams.BulletPoint, (Color) hitParams.Type, null);
					}
				}
			}

			// Occupied neighbours at radius 1 of the landing cell become ModifyCloudType1
			// candidates, whatever the bullet type.
			List<GameBoardPoint> radiusPoints = null;

			if (hitParams.BulletPoint != null)
			{
				radiusPoints = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetOccupiedPositions(hitParams.BulletPoint, ElementState.Default, false, 1);
				int radiusPointsCount = radiusPoints.Count;
				for (int i = 0; i < radiusPointsCount; i++)
				{
					_chainController.ChainUtils.AddCandidateElement(radiusPoints[i], (int) GameChainConsts.ChainType.ModifyCloudType1);
				}
			}

			// check colors here
			bool rowIsAvailable = (hitParams.BulletPoint != null
			                       && hitParams.Type == BulletType.TypeFire
				|| (hitParams.BulletPoint != null &&
			                          CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.IsRowAvailable(hitParams.BulletPoint.X)
			                          && CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(hitParams.BulletPoint.X)
				                          .GetElement(hitParams.BulletPoint.Y))
			                       || hitParams.Type == BulletType.TypeBomb);
			// Neighbour checks go ahead for a fire bullet with a landing cell, for any bomb, or
			// when the landing cell now holds an element. Bombs widen the area to radius 2; in any
			// other case the neighbour list is dropped.
			if (rowIsAvailable)
			{
				if (hitParams.Type == BulletType.TypeBomb)
				{
					radiusPoints = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetOccupiedPositions(hitParams.BulletPoint, ElementState.Default, false, 2);
				}
			}
			else
			{
				radiusPoints = null;
			}

			if (radiusPoints != null)
			{
				int radiusPointsCount = radiusPoints.Count;
				for (int i = 0; i < radiusPointsCount; i++)
				{
					// Looked up through the board table, using the row and column of each
					// collected neighbour.
					GameElementBase currentElement = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(radiusPoints.ElementAt(i).X).GetElement(radiusPoints.ElementAt(i).Y);

					// A boss in range always joins the Updated chain and takes the Updated state.
					if (currentElement.Type == ElementType.BossX7)
					{
						_chainController.ChainUtils.AddChainElement(_bossReference.Center, (int) GameChainConsts.ChainType.Updated);
						_bossReference.State = ElementState.Updated;
					}
					// Spike
					if (currentElement.Type == ElementType.BirdSpike && hitParams.Type != BulletType.TypeRainbow &&
					    hitParams.BulletPoint != null
					    && CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(hitParams.BulletPoint) != null)
					{
						// A spike neighbour marks the landed bird, not the spike, for destruction,
						// unless the bullet was a rainbow.
						_chainController.ChainUtils.AddCandidateElement(hitParams.BulletPoint, (int) GameChainConsts.ChainType.Destroyed);
					}
					
					// Bomb || Simple shoot
					if (hitParams.Type == BulletType.TypeBomb)
					{
						// A bomb updates the boss only once, because the Updated state guards it,
						// and leaves the nest alone. Every other element in range is blown up and
						// also added to the ModifyCloudType3 chain.
						if (currentElement != null)
						{
							if (currentElement.Type == ElementType.BossX7)
							{
								if (_bossReference.State != ElementState.Updated)
								{
									_chainController.ChainUtils.AddChainElement(_bossReference.Center, (int) GameChainConsts.ChainType.Updated);
									_bossReference.State = ElementState.Updated;
								}
							}
							else if (currentElement.Type != ElementType.BirdNest)
							{
								_chainController.ChainUtils.AddCandidateElement(radiusPoints.ElementAt(i), (int) GameChainConsts.ChainType.Blownup);
								_chainController.ChainUtils.AddChainElement(radiusPoints.ElementAt(i), (int) GameChainConsts.ChainType.ModifyCloudType3);
							}
						}
					}
					else if (hitParams.Type != BulletType.TypeRainbow)
					{
						// A neighbour whose MatchColor equals the landed bird's Color joins the
						// Matched chain. A lightning bird that is not chain-linked becomes a
						// blow-up candidate instead.
						GameElementColored radiusPointsItemElementLight = currentElement as GameElementColored;
						GameElementBase hitPointElement = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(hitParams.BulletPoint);

						if (radiusPointsItemElementLight != null && hitPointElement != null
						                                         && hitPointElement is GameElementColored
						                                         && radiusPointsItemElementLight.MatchColor == (hitPointElement as GameElementColored).Color)
						{
							_chainController.ChainUtils.AddChainElement(radiusPoints.ElementAt(i), (int) GameChainConsts.ChainType.Matched);
						}
						else if (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(radiusPoints.ElementAt(i)).Type == ElementType.BirdLightning
						         && CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetElementByCoordinates(radiusPoints.ElementAt(i)).GetModifierState(GameComponentType.ChainLink) != GameComponentState.Active)
						{
							// set wrong color to false matched
							_chainController.ChainUtils.AddCandidateElement(radiusPoints.ElementAt(i), (int) GameChainConsts.ChainType.Blownup);
						}
					}
				}
			}

			// add self chain to match
			_chainController.ChainUtils.AddChainElement(hitParams.BulletPoint, (int) GameChainConsts.ChainType.Matched);

			// if not rainbow, fire or bomb - check colors near self
			if (hitParams.Type != BulletType.TypeRainbow && hitParams.Type != BulletType.TypeBomb && hitParams.Type != BulletType.TypeFire)
			{
				// The landed bird is already in the chain. With fewer than two entries, no match
				// is possible, so the chain is cleared; for example, one same-coloured neighbour
				// gives 2 and the chain is kept.
				int chainCount = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Matched);
				if (chainCount < 2)
				{
					// clear all matched birds
					_chainController.ChainUtils.ClearChain((int) GameChainConsts.ChainType.Matched);
				}
				// This code not required, while all chain process method will do it before complete chain
				else
				{
					for (int i = 0; i < chainCount; i++)
					{
						_chainController.ChainUtils.GetElement(i, (int) GameChainConsts.ChainType.Matched).State = ElementState.Matched;
					}
				}
			}

			// Dequeuing BirdHit builds the Matched chain, which starts the whole chain sequence.
			AddActionItem(new GameQueueItem(GameQueueItem.GameOperationType.BirdHit));
			ProcessGameQueue();
		}

		/// <summary>
		/// Handles a wall hit: the hit element becomes a Destroyed candidate and its collider is
		/// disabled. Complex elements are registered by their Center cell. The queue runs only when
		/// no item is in progress; otherwise CheckGameState picks this item up later.
		/// </summary>
		private void SetDestroyedBirds(GameBoardPoint hitPoint)
		{
			GameElementComplex element = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(hitPoint.X).GetElement(hitPoint.Y) as GameElementComplex;

			// Complex element (Boss or arrow)
			if (element != null)
			{
				_chainController.ChainUtils.AddCandidateElement(element.Center, (int) GameChainConsts.ChainType.Destroyed);
				element.IsColliderEnable = false;
			}
			else
			{
				_chainController.ChainUtils.AddCandidateElement(hitPoint, (int) GameChainConsts.ChainType.Destroyed);
				
				// Any exception while disabling the collider is logged and swallowed, so the
				// BirdDestroy item is still queued.
				try
				{
					CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(hitPoint.X).GetElement(hitPoint.Y).gameObject
						.GetComponent<Collider2D>().enabled = false;
				}
				catch (Exception ex)
				{
					_logger.LogError(this,$"GameBoardManager SetDestroyedBirds cought an exception {ex}");
				}
			}


			AddActionItem(new GameQueueItem(GameQueueItem.GameOperationType.BirdDestroy));
			if (!_isBusy)
			{
				ProcessGameQueue();
			}
		}

		private void ChainBuildComplete(int completeChainId)
		{
			// we need get complete only if build last chain to allow build another chains while process another, asynchronously
			if (completeChainId == (int) GameChainConsts.ChainType.ModifyCloudType2)
			{
				// Processing is deferred until the ModifyCloudType2 build, so all chains built for
				// one operation are processed together.
				ProcessBirdChains();
			}
		}

		private void ProcessBirdChains()
		{
			_chainController.ProcessBirdChains();
		}

		/// <summary>
		/// Updates counters for a removed element. A cage reports a break; an animal reports its
		/// free event; the boss loses a heal point and adds a bonus; a simple bird lowers the
		/// simple count. BirdsCounter falls for every type. Auto-returned elements go back to the
		/// pool, after their playing animation ends if one is running.
		/// </summary>
		private void RemoveBird(GameElementBase callbackObject)
		{
			if (callbackObject.Type == ElementType.BirdCaged)
			{
				_itemCounter--;
				if (_itemCounter < 0)
				{
					_itemCounter = 0;
				}

				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportCageBreak();
			}
			else if (callbackObject.Type >= ElementType.Animal1 && callbackObject.Type <= ElementType.Animal3)
			{
				_itemCounter--;
				if (_itemCounter < 0)
				{
					_itemCounter = 0;
				}

				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportAnimalFree(((GameElementAnimal) callbackObject).SubType);
				GEvents.Report(GE_Game.DestroyBirdCommonType.Create(callbackObject.Type, 1), null);
			}
			else if (callbackObject.Type == ElementType.BossX7)
			{
				((GameElementBoss) callbackObject).UpdateHealPoints(-1);
				_itemCounter--;
				if (_itemCounter < 0)
				{
					_itemCounter = 0;
				}
				CalveVel.Helpers.Singleton.Singleton<ScoreManager>.Instance.AddBossBonus();
			}
			else if (callbackObject.ActualType == ElementType.BirdSimple)
			{
				_simpleBirdsCounter--;
			}
			// Goes through the clamped setter, so extra removals stop at zero.
			BirdsCounter--;


			GameElementAnimated animatedBird = callbackObject as GameElementAnimated;

			if (animatedBird != null && animatedBird.Animator.CurrentAnimationState == SpineAnim.Animations.AnimationState.Play)
			{
				animatedBird.WaitAnimCompleted( (typeAnim, data) =>
				{
					if (callbackObject.IsAutoReturnToPool)
					{
						CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Instance.ReturnToPool(callbackObject);
					}
				});
			}
			else if (callbackObject.IsAutoReturnToPool)
			{
				CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Instance.ReturnToPool(callbackObject);
			}
		}

		/// <summary>
		/// Reports the Matched animation as complete only when this element is the last action of
		/// its pack. That report reaches CheckGameState through ChainAnimationCompleteCallback.
		/// </summary>
		private void RemoveMatchAndReport(GameElementBase callbackObject)
		{
			OnDestroyBirdEvent(callbackObject);
			RemoveBird(callbackObject);

			if (_chainController.CheckLastAction(callbackObject.ChainPackId, (int) GameChainConsts.ChainType.Matched))
			{
				_logger.Log(this, "GameBoardManager RemoveMatchAndReport CheckLastAction true");
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportChainAnimationComplete((int) GameChainConsts.ChainType.Matched);
			}
			else
			{
				_logger.Log(this, "GameBoardManager RemoveMatchAndReport CheckLastAction false");
			}
		}
		
		/// <summary>
		/// Simple and caged birds post colour events. Elements outside the animal range post a type
		/// event, and lightning birds also post an electro-bird message. Animals are reported in
		/// RemoveBird instead.
		/// </summary>
		private void OnDestroyBirdEvent(GameElementBase callbackObject)
		{
			if (callbackObject == null)
			{
				return;
			}
			
			 if (callbackObject.Type == ElementType.BirdSimple
			    || callbackObject.Type == ElementType.BirdCaged)
			{
				GEvents.Report(GE_Game.DestroyBirdColor.Create(((BirdColored)callbackObject).Color, 1), null);
				var bird = (BirdColored)callbackObject;
				((IEventNotificationPoster) EventNotificationSystem.Global).Post(this, new CollectBirdEventMessage(bird.Color, 1));
			}
			else if (callbackObject.Type < ElementType.Animal1 || callbackObject.Type > ElementType.Animal3)
			{
				GEvents.Report(GE_Game.DestroyBirdCommonType.Create(callbackObject.Type, 1), null); 
				if(callbackObject.Type == ElementType.BirdLightning)
					((IEventNotificationPoster) EventNotificationSystem.Global).Post(this, new CollectElectroBirdEventMessage(1));
			}
			
		}

		private void ModifyType1AndReport(GameElementBase callbackObject)
		{
			ModifyAndReport(callbackObject.ChainPackId, (int) GameChainConsts.ChainType.ModifyCloudType1);
		}

		private void ModifyType2AndReport(GameElementBase callbackObject)
		{
			ModifyAndReport(callbackObject.ChainPackId, (int) GameChainConsts.ChainType.ModifyCloudType2);
		}

		/// <summary>
		/// Reports completion once the pack's last element is done. CheckGameState ignores
		/// ModifyCloud types and returns without changing any flag.
		/// </summary>
		private void ModifyAndReport(int packId, int type)
		{
			if (_chainController.CheckLastAction(packId, type))
			{
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportChainAnimationComplete(type);
			}
		}

		private void RemoveBlowupAndReport(GameElementBase callbackObject)
		{
			// A tornado blown up without a shot still counts as a hit, so CheckGameState takes its
			// proceed branch and moves the board.
			if (callbackObject.Type == ElementType.BirdTornado && !_birdHitCalled)
			{
				_birdHitCalled = true;
			}
			OnDestroyBirdEvent(callbackObject);
			RemoveBird(callbackObject);

			if (_chainController.CheckLastAction(callbackObject.ChainPackId, (int) GameChainConsts.ChainType.Blownup))
			{
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportChainAnimationComplete((int) GameChainConsts.ChainType.Blownup);
			}
		}

		private void RemoveDestroyAndReport(GameElementBase callbackObject)
		{
			OnDestroyBirdEvent(callbackObject);
			RemoveBird(callbackObject);

			if (_chainController.CheckLastAction(callbackObject.ChainPackId, (int) GameChainConsts.ChainType.Destroyed))
			{
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportChainAnimationComplete((int) GameChainConsts.ChainType.Destroyed);
			}
		}

		private void UpdateAndReport(GameElementBase callbackObject)
		{
			UpdateElement(callbackObject);

			if (_chainController.CheckLastAction(callbackObject.ChainPackId, (int) GameChainConsts.ChainType.Updated))
			{
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportChainAnimationComplete((int) GameChainConsts.ChainType.Updated);
			}
		}

		/// <summary>
		/// An ice bird is pooled, frees one use of its expected colour and lowers BirdsCounter. A
		/// rainbow is swapped for a simple bird of its expected colour, with a particle effect. A
		/// tornado only has its state reset; any other type is logged.
		/// </summary>
		private void UpdateElement(GameElementBase callbackObject)
		{
			callbackObject.State = ElementState.Default;
			// Do respawn
			if (callbackObject.Type == ElementType.BirdIce)
			{
				CalveVel.Helpers.Singleton.Singleton<GameObjectPool>.Instance.ReturnToPool(callbackObject);
				CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.SetAvailableColor(((GameElementIce) callbackObject).ExpectColor, -1);
				BirdsCounter--;
			}
			else if (callbackObject.Type == ElementType.BirdRainbow)
			{
				GameBoardPoint hitPoint = callbackObject.Center;
				Color color = ((GameElementRainbow) callbackObject).ExpectColor;

				// The rainbow is removed before the replacement is added at the same cell. The
				// replacement bypasses AddSimpleBird, so no counter changes.
				CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.RemoveGameElement(callbackObject, true, -1f);
				GameElementColored newElement = (GameElementColored) CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(ElementType.BirdSimple);
				newElement.Init(hitPoint, ElementType.BirdSimple, null);
				newElement.SetBirdColor(color);
				CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.AddGameElement(newElement, ElementType.BirdSimple);
				if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
				{
					newElement.gameObject.AddComponent<BirdRotateBlock>().Init(true);
				}

				// play rainbow effect
				GameObject rainbowChild = (GameObject)Instantiate(CalveVel.Helpers.Singleton.Singleton<BulletEffectManager>.Instance.GetParticleSystem(BulletEffectManager.AnimationType.Rainbow).gameObject,
					newElement.gameObject.transform);
				rainbowChild.transform.localPosition = new Vector3(rainbowChild.transform.localPosition.x, rainbowChild.transform.localPosition.y,
					rainbowChild.transform.localPosition.z - 5);
				ParticleSystem rainbowPfx = rainbowChild.GetComponent<ParticleSystem>();
				
				rainbowPfx.gameObject.SetActive(true);
				rainbowPfx.Play(true);

				// The effect copy removes itself after one run of its main duration.
				Destroy(rainbowChild, rainbowPfx.main.duration);
			}
			else if (callbackObject.Type != ElementType.BirdTornado)
			{
				_logger.Log(this, $"GameBoardManager UpdateElement ERROR!Unknown element update: {callbackObject.Type}, {callbackObject.Center.X}, {callbackObject.Center.Y}");
			}
		}

		/// <summary>
		/// After removing a dropped element, a win check is forced whenever the win condition
		/// already holds, even if this is not the pack's last action. On rotate levels, one
		/// remaining bird, the nest, counts as a win.
		/// </summary>
		private void DropAndCheck(GameElementBase callbackObject)
		{
			RemoveBird(callbackObject);
			
			bool simpleLevelWin = CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal
			                      && _itemCounter <= 0;
			bool circleLevelWin = CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate
			                      && BirdsCounter <= 1 /*only center bird*/;
			bool levelWin = simpleLevelWin || circleLevelWin;

			bool proceedLevel = _chainController.CheckLastAction(callbackObject.ChainPackId, (int) GameChainConsts.ChainType.Dropped);

			if (proceedLevel || levelWin)
			{
				CheckGameState(GameChainConsts.ChainType.Dropped, levelWin);
			}
		}
		
		/// <summary>
		/// Every launch spends one shot. At zero, power-up input is disabled until the continue
		/// popup grants more shots.
		/// </summary>
		private void UpdateShootCounter(BulletType type)
		{
			CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(-1, true, false);

			if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() == 0)
			{
				CalveVel.Helpers.Singleton.Singleton<PowerUpsController>.Instance.PowerUpsView.EnableEvents = false;
			}
		}
		
		/// <summary>
		/// When shots reach zero and no bird is in flight, it waits for the chains to settle, then
		/// starts the continue flow if shots are still zero. It also moves the board for a pending
		/// hit once the chains are empty, and frees the queue.
		/// </summary>
		private void ShootCounterUpdated(int shotCount)
		{
			if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() < 1 && !CalveVel.Helpers.Singleton.Singleton<BirdBulletController>.Instance.IsBirdLaunched())
			{
				StartCoroutine(ProcessShotCounter(delegate
				{
					if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() < 1)
					{
						PlayLoseAnimation();

						// Cover bird drop from game board move
						if (_birdHitCalled && AllChainsAreEmpty())
						{
							UpdateGameBoardPosition();
							_birdHitCalled = false;
						}
						
						_isBusy = false;
						ProcessGameQueue();
					}
				}));
			}
		}

		private IEnumerator ProcessShotCounter(Action proceedAction)
		{
			// Polls every 0.1 s until all chains are empty, for about 50 polls, roughly 5 seconds,
			// at most.
			for (float counter = 0; !AllChainsAreEmpty() && counter < 5; counter += 0.1f)
			{
				yield return new WaitForSeconds(0.1f);
			}

			if (proceedAction != null)
			{
				proceedAction();
			}
		}

		private void ChainProcessCompleteCallback(int chainTypeInt)
		{
			// Only Dropped counts on process completion. Every other type counts when its
			// animation completes.
			if (chainTypeInt != (int) GameChainConsts.ChainType.Dropped)
			{
				return;
			}
			
			CheckGameState(GameChainConsts.ChainType.Dropped);
		}
		
		private void ChainAnimationCompleteCallback(int chainTypeInt)
		{
			// Dropped is skipped here so it is not counted a second time after
			// ChainProcessCompleteCallback.
			if (chainTypeInt == (int)GameChainConsts.ChainType.Dropped)
			{
				return;
			}
			CheckGameState((GameChainConsts.ChainType)chainTypeInt);
		}

		/// <summary>
		/// Unless forceCheck is set, it records the reported chain type and returns until all six
		/// scheduled types have reported. Then it resets the flags and, in order, finishes
		/// pre-init, queues a win, handles zero shots or reports that play proceeds. It ends by
		/// freeing the queue and processing the next item.
		/// </summary>
		private void CheckGameState(GameChainConsts.ChainType chainType, bool forceCheck = false)
		{
			_logger.LogFormat(this, "<color=green>CheckGameState chainType = {0}, forceCheck = {1}</color>", chainType, forceCheck);
			if (_winProcessStarted)
			{
				_isBusy = false;
				ProcessGameQueue();
				return;
			}
			
			if (!forceCheck)
			{
				if (chainType != GameChainConsts.ChainType.PreModify
				    && chainType != GameChainConsts.ChainType.PostModify
				    && chainType != GameChainConsts.ChainType.Matched
				    && chainType != GameChainConsts.ChainType.Blownup
				    && chainType != GameChainConsts.ChainType.Destroyed
				    && chainType != GameChainConsts.ChainType.Dropped)
				{
					_logger.LogFormat(this, "<color=green>CheckGameState wrong chainType = {0} - RETURN!</color>", chainType);
					return;
				}
				
				// Setting a flag for one of the six types can only add entries, because any other
				// type returned above.
				_updateSceduleFlags[chainType] = true;

				if (!_updateSceduleFlags[GameChainConsts.ChainType.PreModify]
				    || !_updateSceduleFlags[GameChainConsts.ChainType.PostModify]
				    || !_updateSceduleFlags[GameChainConsts.ChainType.Matched]
				    || !_updateSceduleFlags[GameChainConsts.ChainType.Blownup]
				    || !_updateSceduleFlags[GameChainConsts.ChainType.Destroyed]
				    || !_updateSceduleFlags[GameChainConsts.ChainType.Dropped])
				{
					_logger.LogFormat(this, "<color=green>CheckGameState not all _updateSceduleFlags = true, set chainType = {0} true and RETURN!</color>", chainType);
					return;
				}
			}


			ResetUpdateScheduleFlags();

			if (_preInitMode)
			{
				_logger.Log(this, $"<color=green>PRE init, RETURN</color>\n<color=yellow>-----------------------</color>");
				PostInitBullet();
				return;
			}
			
			// && binds tighter than ||: a normal level wins when no objectives remain, and a
			// rotate level wins when no Default-state element touches the nest.
			if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal
			    && _itemCounter <= 0 ||
				CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate
				&& CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetOccupiedPositions(_centerGameElement.Center, ElementState.Default, false, 1).Count == 0)
			{
				_logger.Log(this, $"<color=green>CheckGameState LEVEL WIN</color>\n<color=yellow>-----------------------</color>");
				_winProcessStarted = true;
				AddActionItem(new GameQueueItem(GameQueueItem.GameOperationType.LevelWin));
				_isBusy = false;
				ProcessGameQueue();
				return;
			}
			
			// No ammo left
			if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() < 1)
			{
				_logger.Log(this, "<color=red>No ammo</color>\n<color=yellow>-----------------------</color>");
				// Only one CheckDropAnimationCounter runs at a time. It ends in LevelComplete,
				// which starts the lose flow when _startWinCoroutine is false.
				TryStartCoroutine("CheckDropAnimationCounter");
				StartCoroutine(UpdatePositionCoroutine());
			}
			else
			{
				if (_birdHitCalled)
				{
					// A growth of exactly one means the shot only added its own bird and removed
					// nothing.
					if (_isInitied
						&& BirdsCounter - _previousBirdsCounter == 1)
					{
						CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportBirdAdd();
						GEvents.Report(GE_Game.EndShoot.Create(false), null);
					}
					_logger.Log(this, "<color=green>Proceed</color>");
					CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelProceed();
					if (_isInitied)
					{
						StartCoroutine(UpdatePositionCoroutine());
					}
					_birdHitCalled = false;
				}
			}
			
			_logger.Log(this, "<color=yellow>-----------------------</color>");
			// Stays busy only while the last animal's free animation plays, which pauses the
			// queue.
			_isBusy = false || _lastAnimalAnimationStart;
			ProcessGameQueue();
		}

		/// <summary>
		/// Both branches give the same result; the first one also logs each check. The Updated
		/// chain counts as empty whenever shots remain, so a pending Updated chain only blocks once
		/// shots are used up.
		/// </summary>
		private bool AllChainsAreEmpty()
		{
			if (_logFilter.CanSendLog(this))
			{
				StringBuilder sb = new StringBuilder();
				bool empty = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Matched) == 0;
				sb.Append($"\r\nMatch chain empty = {empty}");
				bool subCheck= _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Blownup) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nBlownup chain empty = {subCheck}");
				subCheck = _chainController.ChainUtils.GetCandidatesCount((int) GameChainConsts.ChainType.Blownup) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nBlownup candidates chain empty = {subCheck}");
				subCheck = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Destroyed) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nDestroyed chain empty = {subCheck}");
				subCheck = _chainController.ChainUtils.GetCandidatesCount((int) GameChainConsts.ChainType.Destroyed) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nDestroyed candidates chain empty = {subCheck}");
				subCheck = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Updated) == 0
				           || CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 0;
				empty = empty && subCheck;
				sb.Append($"\r\nUpdated chain empty or shots left = {subCheck}");
				subCheck = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Dropped) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nDropped chain empty = {subCheck}");
				subCheck = _chainController.ChainUtils.GetCandidatesCount((int) GameChainConsts.ChainType.Dropped) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nDropped candidates chain empty = {subCheck}");
				subCheck = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.ModifyCloudType1) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nModifyCloudType1 chain empty = {subCheck}");
				subCheck = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.ModifyCloudType2) == 0;
				empty = empty && subCheck;
				sb.Append($"\r\nModifyCloudType2 chain empty = {subCheck}");
				
				_logger.LogFormat(this, "---------------{0}------------------", empty);
				_logger.Log(this, sb.ToString());
				_logger.Log(this, "--------------------------------------");
				return empty;
			}
			else
			{
				bool empty = _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Matched) == 0
				             && _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Blownup) == 0
				             && _chainController.ChainUtils.GetCandidatesCount((int) GameChainConsts.ChainType.Blownup) == 0
				             && _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Destroyed) == 0
				             && _chainController.ChainUtils.GetCandidatesCount((int) GameChainConsts.ChainType.Destroyed) == 0
				             && (_chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Updated) == 0
				                 || CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 0)
				             && _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Dropped) == 0
				             && _chainController.ChainUtils.GetCandidatesCount((int) GameChainConsts.ChainType.Dropped) == 0
				             && _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.ModifyCloudType1) == 0
				             && _chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.ModifyCloudType2) == 0;
				

				return empty;
			}
		}

		/// <summary>
		/// Waits frame by frame until the chain controller reports all chains processed. Then, on
		/// rotate levels, it plays nest animation 2, drops the nest and reports it free, before
		/// clearing the board.
		/// </summary>
		private IEnumerator ProcessLevelWin()
		{
			_logger.Log(this, "GameBoardManager ProcessLevelWin wait for chains...");
			while (!_chainController.AllChainsProcessed(-1))
			{
				yield return new WaitForEndOfFrame();
			}

			// Remove the center nest bird
			if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
			{
				_centerGameElement.StartAnim(2);
				CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.SetDropParent(_centerGameElement);
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportNestFree();
			}

			DropRestBirds();
		}

		/// <summary>
		/// Every element whose state is at or below Bleak in the ElementState order is cleared.
		/// Cloud-covered elements are also added to ModifyCloudType2. Basic bird types drop when
		/// they carry a Drop modifier and otherwise blow up; any other type except the nest blows
		/// up.
		/// </summary>
		private void DropRestBirds()
		{
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelComplete();

			// drop everything before "win"
			for (int i = 0, count = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetRowsCount(); i < count; i++)
			{
				List<GameElementBase> row = null;

				int rowLength = 0;

				if (CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(i) != null)
				{
					row = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(i).GetWholeRow();
					rowLength = row.Count;
				}

				for (int j = 0; j < rowLength; j++)
				{
					if (row != null && row.ElementAt(j) != null && row.ElementAt(j).State <= ElementState.Bleak)
					{
						if (row.ElementAt(j).Type == ElementType.BirdSimple
						    || row.ElementAt(j).Type == ElementType.BirdZombie
						    || row.ElementAt(j).Type == ElementType.BirdMetal
						    || row.ElementAt(j).Type == ElementType.BirdIce
						    || row.ElementAt(j).Type == ElementType.BirdSpike)
						{
							if (row.ElementAt(j).GetModifierState(GameComponentType.Cloud) == GameComponentState.Active)
							{
								_chainController.ChainUtils.AddChainElement(row.ElementAt(j).Center, (int) GameChainConsts.ChainType.ModifyCloudType2);
							}

							if (row.ElementAt(j).GetModifier(GameComponentType.Drop) != null)
							{
								_chainController.ChainUtils.AddChainElement(row.ElementAt(j).Center, (int) GameChainConsts.ChainType.Dropped);
							}
							else
							{
								_chainController.ChainUtils.AddChainElement(row.ElementAt(j).Center, (int) GameChainConsts.ChainType.Blownup);
							}
						}
						else if (row.ElementAt(j).Type != ElementType.BirdNest)
						{
							if (row.ElementAt(j).GetModifierState(GameComponentType.Cloud) == GameComponentState.Active)
							{
								_chainController.ChainUtils.AddChainElement(row.ElementAt(j).Center, (int) GameChainConsts.ChainType.ModifyCloudType2);
							}
							_chainController.ChainUtils.AddChainElement(row.ElementAt(j).Center, (int) GameChainConsts.ChainType.Blownup);
						}
					}
				}
			}

			// Any drop means LevelComplete reports a win. PlayWinAnimation sets the flag in every
			// case once it runs.
			if (_chainController.ChainUtils.GetChainCount((int) GameChainConsts.ChainType.Dropped) > 0)
			{
				_startWinCoroutine = true;
			}

			TryStartCoroutine("PlayWinAnimation");

			ProcessBirdChains();
		}

		private void PlayLoseAnimation()
		{
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLoseAnimationStart();
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelContinue();
		}

		/// <summary>
		/// Turns each remaining shot into a reward. Colour bullets, Pink or below, become falling
		/// simple birds scored with PoolScore; power-up bullets in either nest slot are credited
		/// back through SetPowerupCount. Each converted bullet spends one shot, with a pause
		/// between rounds, and the drop check starts once shots reach zero.
		/// </summary>
		private IEnumerator PlayWinAnimation()
		{
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportWinAnimationStart();

			CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.DisableFirstBird();


			if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
			{
				CalveVel.Helpers.Singleton.Singleton<ScoreManager>.Instance.AddScore(ScoreConsts.NestBonus);
			}
			
			_startWinCoroutine = true;
			// Used to suffix each falling bird's name and to give the first bird the nest's
			// current colour.
			int counter = 0;
			// Shoot remaining birds
			CalveVel.Helpers.Singleton.Singleton<WallsController>.Instance.SetWallHeight(CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetFullScreenHeight() * 10);
			while (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 0)
			{
				if (CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBulletType(0) <= BulletType.Pink)
				{
					GameElementColored newElement = (GameElementColored) CalveVel.Helpers.Singleton.Singleton<GameElementFactory>.Instance.CreateElement(ElementType.BirdSimple);
					newElement.Init(null, ElementType.BirdSimple, null);
					GameObject birdObject = newElement.gameObject;
					birdObject.name += counter;
					if (counter == 0)
					{
						newElement.SetBirdColor(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(0).Color);
					}
					else
					{
						// Next(5) yields 0 to 4, cast to a Color.
						newElement.SetBirdColor((Color) CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetRandomGenerator().Next(5));
					}

					// Change visibility layer and attach to drop node
					birdObject.layer = GameConsts.DropLayer;
					
					// Disable bird collider to not allow to hit it again
					birdObject.GetComponent<Collider2D>().enabled = false;

					CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.SetDropParent(birdObject, 0);
					birdObject.transform.localPosition = new Vector3(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBirdPosition(0).x, CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBirdPosition(0).y, 0);
					// A power-up in the second slot is credited and spends a shot. That slot is
					// then reloaded with a random colour bullet, or disabled when no shots remain.
					if (CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBulletType(1) > BulletType.Pink)
					{
						CalveVel.Helpers.Singleton.Singleton<PowerUpsController>.Instance.SetPowerupCount(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBulletType(1), 1);
						CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(-1, false, false);
						counter++;
						if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 0)
						{
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(1).SetBullet((Color) CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetRandomGenerator().Next(5), true);
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.SetBulletType(1, BulletType.Pink);
						}
						else
						{
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.DisableSecondBird();
						}
					}

					CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(0).SetBirdColor(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(1).Color);
					if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 1)
					{
						CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(1).SetBullet((Color) CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetRandomGenerator().Next(5), true);
					}
					else
					{
						CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.DisableSecondBird();
					}
					counter++;
					CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(-1, false, false);


					// Activating the Drop component makes the bird fall and score PoolScore.
					DropComponent drop = newElement.GetModifier(GameComponentType.Drop) as DropComponent;
					if (drop != null)
					{
						drop.ChangeState(GameComponentState.Active);
						drop.SetDropScore(ScoreConsts.PoolScore);
					}
				}
				else
				{
					CalveVel.Helpers.Singleton.Singleton<PowerUpsController>.Instance.SetPowerupCount(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBulletType(0), 1);
					CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(-1, false, false);
					counter++;
					if (CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBulletType(1) > BulletType.Pink)
					{
						CalveVel.Helpers.Singleton.Singleton<PowerUpsController>.Instance.SetPowerupCount(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBulletType(1), 1);
						CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(-1, false, false);
						counter++;

						if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 0)
						{
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(1).SetBullet((Color) CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetRandomGenerator().Next(5), true);
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.SetBulletType(1, BulletType.Pink);
						}
						else
						{
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.DisableSecondBird();
						}
					}
					if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 0)
					{
						CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(0).SetBirdColor(CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(1).Color);
						if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() > 1)
						{
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.GetBird(1).SetBullet((Color) CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetRandomGenerator().Next(5), true);
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.SetBulletType(0, BulletType.Pink);
						}
						else
						{
							CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.DisableSecondBird();
						}
					}
				}
				yield return new WaitForSeconds(GameConsts.WinAnimationShootPause);
			}

			TryStartCoroutine("CheckDropAnimationCounter");

			_startedCoroutine.Remove("PlayWinAnimation");
		}

		/// <summary>
		/// Starts a coroutine by name only if that name is not already running. Each coroutine
		/// started this way removes its own name when it ends.
		/// </summary>
		private void TryStartCoroutine(string method)
		{
			if (!_startedCoroutine.Contains(method))
			{
				StartCoroutine(method);
				_startedCoroutine.Add(method);
			}
		}

		/// <summary>
		/// Checks every 0.2 s until all chains are empty, no bullet effect is playing and no drops
		/// remain, or until about 5 seconds have passed. LevelComplete runs 0.5 s later in either
		/// case.
		/// </summary>
		private IEnumerator CheckDropAnimationCounter()
		{
			float timeCounter = 0;
			do
			{
				timeCounter += 0.2f;
				yield return new WaitForSeconds(0.2f);
				if (AllChainsAreEmpty()
				    && !CalveVel.Helpers.Singleton.Singleton<BulletEffectManager>.Instance.IsBulletEffectActive()
				    && CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetDropCount() <= 0)
				{
					break;
				}
			} while (timeCounter <= 5);

			_startedCoroutine.Remove("CheckDropAnimationCounter");
			Invoke("LevelComplete", 0.5f);
		}

		/// <summary>
		/// A win flow reports the level won. Otherwise it waits for the chains and starts the
		/// continue flow if no shots remain.
		/// </summary>
		private void LevelComplete()
		{
			if (_startWinCoroutine)
			{
				CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelWin();
			}
			else
			{
				StartCoroutine(ProcessShotCounter(delegate
				{
					if (CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.GetCounter() < 1)
					{
						PlayLoseAnimation();
					}
				}));
			}
		}

		private void DisplayWinPopup()
		{
			// The one-star bonus is added before the result is shown, so the displayed score
			// includes it.
			CalveVel.Helpers.Singleton.Singleton<ScoreManager>.Instance.AddOneStarBonus();

			CalveVel.Helpers.Singleton.Singleton<GameViewController>.Instance.ShowResult(true, CalveVel.Helpers.Singleton.Singleton<ScoreManager>.Instance.CurrentScore);
		}

		private void DisplayContinuePopup()
		{
			CalveVel.Helpers.Singleton.Singleton<ExtraBirdsController>.Instance.Show(ContinuePopupCallback, "Game");
		}

		/// <summary>
		/// Continuing re-enables power-ups, adds the bought shots, reports proceed, frees the
		/// queue, resets the nest and resumes queued work. Declining reports a lose. Each singleton
		/// is checked with Exist first, and missing ones are skipped.
		/// </summary>
		private void ContinuePopupCallback(bool gameContinue, int shotCount)
		{
			if (gameContinue)
			{
				if (CalveVel.Helpers.Singleton.Singleton<PowerUpsController>.Exist)
				{
					CalveVel.Helpers.Singleton.Singleton<PowerUpsController>.Instance.PowerUpsView.EnableEvents = true;
				}
				
				if(CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Exist)
				{
					CalveVel.Helpers.Singleton.Singleton<ShotCounter>.Instance.AddCounter(shotCount, true, true);
				}
				
				if (CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Exist)
				{
					CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelProceed();
				}
				
				_isBusy = false;
				if (CalveVel.Helpers.Singleton.Singleton<GameNestController>.Exist)
				{
					CalveVel.Helpers.Singleton.Singleton<GameNestController>.Instance.ResetNest();
				}
				
				ProcessGameQueue();
				GEvents.Report(new GE_Game.ContinueAfterBuyBall(), null);
			}
			else
			{
				if (CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Exist)
				{
					CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelLose();
				}
			}
		}

		private void DisplayLosePopup()
		{
			CalveVel.Helpers.Singleton.Singleton<GameViewController>.Instance.ShowResult(false, CalveVel.Helpers.Singleton.Singleton<ScoreManager>.Instance.CurrentScore);
		}

		/// <summary>
		/// Waits until the end of the frame so this frame's removals are in the table before
		/// MoveGameBoard measures the rows.
		/// </summary>
		private IEnumerator UpdatePositionCoroutine()
		{
			yield return new WaitForEndOfFrame();
			UpdateGameBoardPosition();
		}

		/// <summary>
		/// Direction is the unit vector from the nest to the world position of the landing cell.
		/// </summary>
		private void RotateGameBoard(GameBoardPoint bulletPoint)
		{
			if (CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate && bulletPoint != null)
			{
				Vector2 normalVector = (CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.PointToCoords(bulletPoint, true) - (Vector2)_centerGameElement.transform.position).normalized;
				RotateGameBoard(normalVector);
			}
		}

		/// <summary>
		/// Torque is the z of the cross product of (direction × CellWidth) and the bullet velocity.
		/// For example, direction (1,0) and velocity (0,2) give 2·CellWidth, a positive,
		/// counter-clockwise impulse.
		/// </summary>
		private void RotateGameBoard(Vector2 directVector)
		{
			Vector3 torque = Vector3.Cross(directVector * GameConsts.CellWidth, CalveVel.Helpers.Singleton.Singleton<BirdBulletController>.Instance.GetStoredVelocity());
			_containerRigidBody2D.AddTorque(torque.z, ForceMode2D.Impulse);
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportBoardMoveStart(0);
		}

		/// <summary>
		/// Runs only after _rowUpdated is set and the row count has changed. It measures how far
		/// the last row sits above the launch bound, picks an offset that keeps FreeRowsCount rows
		/// of BirdDy free or aligns the container with targetY, and tweens the container by that
		/// offset.
		/// </summary>
		private void MoveGameBoard(bool initMove = false)
		{
			if (!_rowUpdated)
			{
				return;
			}

			CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.RemoveEmptyRows();

			if (_maxRow == CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetRowsCount())
			{
				return;
			}

			_maxRow = CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetRowsCount();

			float targetY = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetTopBound() - GameConsts.CellWidth / 2;
			float currentRootY = _gameBoardContainer.transform.position.y + CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetRowsCount() - 1).Y - GameConsts.CellWidth / 2 - CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetLaunchBoundUpper();

			_boardTargetY = 0;
			// For example, with a threshold of 300 and currentRootY 200, the offset is +100. If
			// targetY minus the container Y is 150, the larger value, 150, is used.
			if (currentRootY < CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetBirdDy() * GameConsts.FreeRowsCount)
			{
				_boardTargetY = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetBirdDy() * GameConsts.FreeRowsCount - currentRootY;

				if (targetY - _gameBoardContainer.transform.position.y > _boardTargetY)
				{
					_boardTargetY = targetY - _gameBoardContainer.transform.position.y;
				}
			}
			else if (currentRootY > CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetBirdDy() * GameConsts.FreeRowsCount)
			{
				float yPosition = targetY + CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetBoardRow(CalveVel.Helpers.Singleton.Singleton<GameBoardTable>.Instance.GetRowsCount() - 1).Y - CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetLaunchBoundUpper();
				if (yPosition <= CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetBirdDy() * GameConsts.FreeRowsCount)
				{
					_boardTargetY = CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetBirdDy() * GameConsts.FreeRowsCount - currentRootY;
				}
				else if (Math.Abs(_gameBoardContainer.transform.position.y - targetY) > GameConsts.FloatTolerance)
				{
					_boardTargetY = targetY - _gameBoardContainer.transform.position.y;
				}
			}
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportBoardMoveStart(_gameBoardContainer.transform.position.y + _boardTargetY);

			// Tween time grows with distance over screen height. For example, 100 units on an
			// 800-high screen at factor 4 takes 0.5 s; the initial move uses factor 2.5.
			float speedValue = initMove ? 2.5f : 4;
			float tweenTime = Math.Abs(_boardTargetY) * speedValue
			                    / CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetCameraResolution(false).y;

			if (Math.Abs(_boardTargetY) > GameConsts.FloatTolerance)
			{
				_isAccelerated = false;
				_boardInitY = _gameBoardContainer.transform.position.y;
				if (initMove)
				{
					_boardFinalY = _boardInitY + _boardTargetY;
				}

				_stopValueToCoroutine = false;
				StartCoroutine(ValueToCoroutine(tweenTime, initMove? SpeedBoardUpdate : (Action<float>) MoveBoardUpdate));
			}
			else
			{
				// With no real distance to travel, completion is reported at once, so listeners
				// waiting for GameBoardMoveComplete still get the event.
				MoveBoardComplete();
			}
			_rowUpdated = false;
		}
		
		/// <summary>
		/// Calls action each frame with progress from 0 to 1, ending with exactly 1, then reports
		/// move completion. Setting _stopValueToCoroutine ends the loop early.
		/// </summary>
		private IEnumerator ValueToCoroutine(float tweenTime, Action<float> action)
		{
			var timer = 0.0f;
			while (timer < tweenTime && !_stopValueToCoroutine)
			{
				timer += Time.deltaTime;
				if (timer< tweenTime)
				{
					action.Invoke(timer / tweenTime);
				}
				else
				{
					action.Invoke(1);
				}
				yield return null;
			}
			MoveBoardComplete();
		}
		
		/// <summary>
		/// Linear move from _boardInitY by the target offset times the progress. X is forced to 0.
		/// </summary>
		private void MoveBoardUpdate(float value)
		{
			_gameBoardContainer.transform.position = new Vector3(0, _boardInitY + _boardTargetY * value, _gameBoardContainer.transform.position.z);
		}

		/// <summary>
		/// Progress is re-based by _valueCoefficient after each speed-up, and the position is
		/// clamped at _boardFinalY. For example, with init 25, target 500 and coefficient 0.25,
		/// progress 0.3 gives 25 + 500 × 0.05 = 50.
		/// </summary>
		private void SpeedBoardUpdate(float value)
		{
			_currentValue = value - _valueCoefficient;
			float currentValue = _boardInitY + _boardTargetY * (value - _valueCoefficient);

			if (currentValue > _boardFinalY)
			{
				_gameBoardContainer.transform.position = new Vector3(0, _boardFinalY, GameConsts.GameBoardInitialZ);
				_stopValueToCoroutine = true;
				MoveBoardComplete();
			}
			else
			{
				_gameBoardContainer.transform.position = new Vector3(0, currentValue, GameConsts.GameBoardInitialZ);
			}
		}

		private void MoveBoardComplete()
		{
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportBoardMoveComplete(_gameBoardContainer.transform.position.y);
		}

		/// <summary>
		/// Marks the board initialised and zeroes the container's z. It detaches itself and the
		/// speed-up handler so only the first move is treated as initial, then reports the level
		/// ready 0.1 s later.
		/// </summary>
		private void UpdateInitialBoardPosition(float dY)
		{
			if (!_isInitied)
			{
				_isInitied = true;
			}
			_gameBoardContainer.transform.position += new Vector3(0, 0, -_gameBoardContainer.transform.position.z);

			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.GameboardMouseLBUp -= MoveGameBoardSpeedUp;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.GameBoardMoveComplete -= UpdateInitialBoardPosition;
			Invoke("ReportLevelReady", 0.1f);
		}
		
		private void ReportLevelReady()
		{
			CalveVel.Helpers.Singleton.PermanentSingleton<RewardVideoController>.Instance.AdWatchedCount = 0;
			CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ReportLevelReady();
		}
		
		/// <summary>
		/// A click inside the play area, between the launch bound and the top bound, speeds up the
		/// current move once. The offset gains the distance already travelled and is scaled by the
		/// new speed; the tween restarts from the current Y, with the used progress stored in
		/// _valueCoefficient.
		/// </summary>
		private void MoveGameBoardSpeedUp(Vector3 mousePoint)
		{
			if (_isAccelerated
			    || CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Showed
			    || mousePoint.y < CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetLaunchBoundUpper()
			    || mousePoint.y > CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.GetTopBound())
			{
				return;
			}

			_isAccelerated = true;
			_boardMoveSpeed *= 4f;

			_boardTargetY += _gameBoardContainer.transform.position.y - _boardInitY;
			_boardTargetY *= _boardMoveSpeed;
			_boardInitY = _gameBoardContainer.transform.position.y;
			_valueCoefficient += _currentValue;
		}

		private void CheckLastAnimal()
		{
			// True when exactly one objective is left as an animal's free animation starts. For
			// example, _itemCounter 1 gives true.
			_lastAnimalAnimationStart = _itemCounter - 1 == 0;
		}

		/// <summary>
		/// Rejects every item once a LevelWin is queued; the LevelWin item itself is still added,
		/// because the lock is checked before it is set. An item that is the very same instance as
		/// the last queued one is skipped.
		/// </summary>
		private void AddActionItem(GameQueueItem item)
		{
			_logger.LogFormat(this, "GameBoardManager AddActionItem {0}, qLock = {1}", item.CurrentType, _queueLock);
			if (_queueLock)
			{
				return;
			}
			if (item.CurrentType == GameQueueItem.GameOperationType.LevelWin)
			{
				_queueLock = true;
			}
			if (_gameActionQueue != null && _gameActionQueue.Count > 0 && ReferenceEquals(_gameActionQueue[_gameActionQueue.Count - 1], item))
			{
				return;
			}

			if (_gameActionQueue != null)
			{
				_gameActionQueue.Add(item);
			}
		}

		/// <summary>
		/// Drops every pending item and frees the queue. PostInitBullet uses it so that work from
		/// the pre-init shot does not carry over.
		/// </summary>
		private void ClearGameQueue()
		{
			_gameActionQueue.Clear();
			_isBusy = false;
		}

		/// <summary>
		/// Starts the next item unless one is already running. Hit, blow-up and destroy items build
		/// their chain; LevelWin starts ProcessLevelWin; any other type is skipped and the next
		/// item starts. CheckGameState, ShootCounterUpdated, ContinuePopupCallback and
		/// ClearGameQueue clear _isBusy again.
		/// </summary>
		private void ProcessGameQueue()
		{
			_logger.LogFormat(this, "GameBoardManager ProcessGameQueue isBusy = {0}, _gameActionQueue.Count = {1}, _currentItem.CurrentType = {2}",
				_isBusy, _gameActionQueue.Count, _currentItem == null ? string.Empty : _currentItem.CurrentType.ToString());

			if (_isBusy)
			{
				// Wait for current chain finishing
				return;
			}

			if (_gameActionQueue.Count <= 0)
			{
				_currentItem = null;
				// game queue is empty
				return;
			}

			// Set flag to true, busy
			_isBusy = true;

			// Pop item from queue
			_currentItem = _gameActionQueue[0];
			// Reset chain update flags
			ResetUpdateScheduleFlags();
			_gameActionQueue.RemoveAt(0);

			switch (_currentItem.CurrentType)
			{
				case GameQueueItem.GameOperationType.BirdHit:
					// Show preview for colored birds affected by current bullet
					// Build preview chain
					_chainController.BuildChain((int) GameChainConsts.ChainType.Matched);
					break;
				case GameQueueItem.GameOperationType.BirdBlowup:
					_chainController.BuildChain((int) GameChainConsts.ChainType.Blownup);
					break;
				case GameQueueItem.GameOperationType.BirdDestroy:
					_chainController.BuildChain((int) GameChainConsts.ChainType.Destroyed);
					break;
				case GameQueueItem.GameOperationType.LevelWin:
					StartCoroutine(ProcessLevelWin());
					break;
				default:
					_isBusy = false;
					ProcessGameQueue();
					break;
			}
		}
	}
}
