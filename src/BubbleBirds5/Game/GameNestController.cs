/*
 * Keeps the two birds in the launcher nest. Slot 0 holds the bird fired next and slot 1 the
 * waiting bird; _bulletTypes tracks their logical types, and the GameElementNestBird scripts
 * display them. GameEventManager level events drive the lifecycle: level load builds the nest,
 * level ready attaches the input and launch listeners, level complete or restart-init detaches
 * them, and restart-complete rebuilds the nest. Each rearrangement (launch, swap, power-up in or
 * out) sets _animationBlock and tweens a bird toward the other slot. Its completion callback then
 * snaps the birds back to their own slots and redraws their bullets, so birds never trade objects.
 * A small stack of stored types refills the waiting slot before random colours from the colour
 * selector are used.
 */
using System;
using System.Collections;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.PowerUps;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Challenges;
using BubbleBirds5.Helper;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.View.Game;
using DG.Tweening;
using Game.GameObjects;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
	public sealed class GameNestController : Singleton<GameNestController>
	{
		/// <summary>
		/// Index 0 is the bird shot next and index 1 the waiting bird; the other per-bird arrays
		/// here use the same indexing.
		/// </summary>
		[SerializeField]
		private GameObject[] 			_birdObject;

		[SerializeField]
		private GameElementNestBird[] 	_gameElementScript;

		/// <summary>
		/// Corners of the nest tap area, filled by ResetBulletPosition in the order bottom-left,
		/// bottom-right, top-right, top-left, which InsideNestPoly walks as consecutive edges.
		/// </summary>
		private Vector2[] 				_nestPolyArray = new Vector2[4];

		/// <summary>
		/// World positions of the two slots. ResetBird snaps a bird back to its own entry, and
		/// MoveBird refreshes the other slot's entry before tweening toward it.
		/// </summary>
		private Vector3[] 				_birdPosition = new Vector3[2];

		[SerializeField]
		private Transform 				_nestAnchor;

		/// <summary>
		/// Entry 0 is GameConsts.NestBirdScale and entry 1 its reciprocal. With a scale of 0.5,
		/// bird 0 tweens to 0.5 on its way back, and bird 1 tweens to 2 on its way forward.
		/// </summary>
		private float[] 				_birdScaleFactor = new float[2];

		[SerializeField]
		private NestSwapAnimator 		_swapAnimator;

		[SerializeField]
		private Transform 				_topLeftArea;
		[SerializeField]
		private Transform 				_topRightArea;
		[SerializeField]
		private Transform 				_bottomLeftArea;
		[SerializeField]
		private Transform 				_bottomRightArea;

		[SerializeField] 
		private bool _debugAreaTap;
		
		/// <summary>
		/// Counts tween completions. MoveBird fires its callback twice per moved bird (move and
		/// scale), so one-bird moves finish at 2, and the swap, which moves both birds, finishes on
		/// the 4th.
		/// </summary>
		private int 					_moveCounter = 0;

		/// <summary>
		/// True while a nest animation runs; swaps are refused meanwhile, and other classes read it
		/// through GetAnimationBlock.
		/// </summary>
		private bool 					_animationBlock = false;

		private BulletType				_setType;

		/// <summary>
		/// Logical types of both slots: values up to 5 are plain colours that can be cast to Color,
		/// and larger values are power-ups. The array is allocated in InitNest.
		/// </summary>
		private BulletType[]			_bulletTypes;

		/// <summary>
		/// Set by a press inside the nest and consumed by the next release, so a swap needs both
		/// the press and the release inside the area.
		/// </summary>
		private bool    				_swapFlag = false;

		/// <summary>
		/// Stack of saved types: StoreBulletType pushes onto entry 0, GetStoredBulletType pops from
		/// it, and null marks an empty entry.
		/// </summary>
		private int? [] 				_storedType = new int?[2];

		private int 					_receivedColorMaxCount = 2;
		private INestColorSelector _colorSelector;
		
		/// <summary>
		/// Raised by UpdateBirds with the type just launched.
		/// </summary>
		public event Action<BulletType> BulletTypeUpdateAction;
		/// <summary>
		/// Callback from SetPowerUp, held until ReturnPowerUpCallback runs it once.
		/// </summary>
		private Action<BulletType, int> _storedCallback;
		public override void Init()
		{
			base.Init();

			_colorSelector = new NestColorSelector();
			
			Singleton<GameEventManager>.Instance.LevelLoadedAction 			+= InitNest;
			Singleton<GameEventManager>.Instance.LevelReadyAction 			+= SetListeners;
			Singleton<GameEventManager>.Instance.LevelCompleteAction 		+= RemoveListeners;
			Singleton<GameEventManager>.Instance.LevelRestartInitAction 	+= RemoveListeners;
			Singleton<GameEventManager>.Instance.LevelRestartCompleteAction += ResetNest;

			_gameElementScript[0].Init();
			_swapAnimator.Init();
		}

		/// <summary>
		/// Puts both birds at their configured local positions, caches their world positions as the
		/// slot targets, and rebuilds the tap polygon from the area markers.
		/// </summary>
		public void ResetBulletPosition(bool enableBullets)
		{
			_birdObject[0].transform.localPosition = GameConsts.NestBirdPosition[0];
			_birdObject[1].transform.localPosition = GameConsts.NestBirdPosition[1];

			_birdPosition[0] = _birdObject[0].transform.position;
			_birdPosition[1] = _birdObject[1].transform.position;

			_nestAnchor.localPosition = GameConsts.NestBoxPosition;

			if(enableBullets)
			{
				SetBirdState(0, true);
				SetBirdState(1, true);
			}

			_nestPolyArray[0] = _bottomLeftArea.position;
			_nestPolyArray[1] = _bottomRightArea.position;
			_nestPolyArray[2] = _topRightArea.position;
			_nestPolyArray[3] = _topLeftArea.position;

			// MoveBird targets its tweens at this controller, so this stops any running nest
			// animation without its completion callbacks.
			DOTween.Kill(gameObject);

			ResetBird(0);
		}

		public GameElementNestBird GetBird(int birdIndex)
		{
			return _gameElementScript[birdIndex];
		}

		/// <summary>
		/// Makes the next bird a power-up: bird 1 is hidden while bird 0 slides into its slot, and
		/// the chosen callback decides what the waiting bird becomes.
		/// </summary>
		public void SetPowerUp(BulletType type, Action<BulletType, int> callback)
		{
			_bulletTypes[0] = type;

			// A waiting type above 5 is already a power-up; in that case it is handed back through
			// the callback instead of being stored.
			var revertingStored =
				_birdObject[1].activeInHierarchy && (int) _bulletTypes[1] > 5;
			
			_animationBlock = true;
			_moveCounter = 0;

			SetBirdState(1, false);

			if (revertingStored)
			{
				_storedCallback = callback;
				MoveBird(0, ReturnPowerUpCallback);
			}
			else
			{
				MoveBird(0, SetPowerUpCallback);
			}
		}

		/// <summary>
		/// Undoes a power-up by shifting the waiting type forward and refilling the waiting slot
		/// from the stack, keyed on ShotCounter. With 3 shots the types shift, bird 1 animates
		/// forward, and RemovePowerUpCallback drops the counter to 2 and shows both birds.
		/// </summary>
		public void RemovePowerUp()
		{
			if (Singleton<ShotCounter>.Instance.GetCounter() > 0)
			{
				_bulletTypes[0] = _gameElementScript[1].CurrentBulletType;
			}

			if (Singleton<ShotCounter>.Instance.GetCounter() > 1)
			{
				_bulletTypes[1] = (BulletType) GetStoredBulletType();
			}

			if (Singleton<ShotCounter>.Instance.GetCounter() == 1)
			{
				// No animation runs in this branch, so the counter is primed to 1; the direct call
				// below raises it to 2 and passes the callback's guard at once.
				_moveCounter = 1;

				_gameElementScript[0].SetBullet(BulletType.Undefined, false);
				_gameElementScript[1].SetBullet(BulletType.Undefined, false);

				_bulletTypes[0] = BulletType.Undefined;
				_bulletTypes[1] = BulletType.Undefined;

				RemovePowerUpCallback();
			}
			else
			{
				_animationBlock = true;
				_moveCounter = 0;

				SetBirdState(0, false);
				MoveBird(1, RemovePowerUpCallback);
			}
		}

		public Vector3 GetBirdPosition(int birdIndex)
		{
			return _birdObject[birdIndex].transform.position;
		}

		public BulletType GetBulletType(int birdIndex)
		{
			return _bulletTypes[birdIndex];
		}

		public void SetBulletType(int birdIndex, BulletType type)
		{
			_bulletTypes[birdIndex] = type;
		}

		/// <summary>
		/// Debug panel: recolours the bird to be shot next.
		/// </summary>
		public void SetFirstBirdColor(BulletType type)
		{
			_bulletTypes[0] = type;
			SetBullet(0, type);
		}

		public void DisableFirstBird()
		{
			SetBirdState(0, false);
		}

		public void DisableSecondBird()
		{
			SetBirdState(1, false);
		}

		/// <summary>
		/// On restart, rebuilds both slots with random colours. If slot 0 held a power-up, that
		/// power-up is displayed again and one shot is added back to the counter.
		/// </summary>
		public void ResetNest()
		{
			DOTween.Kill(_birdObject[0]);

			DOTween.Kill(_birdObject[1]);

			_birdObject[0].transform.localPosition = GameConsts.NestBirdPosition[0];
			_birdObject[1].transform.localPosition = GameConsts.NestBirdPosition[1];

			ResetBird(0);
			ResetBird(1);

			SetBirdState(0, true);
			SetBirdState(1, true);

			var existingShot = _bulletTypes[0];
			_bulletTypes[0] = GetRandomColor(BulletType.Undefined);
			
			SetBullet(0, _bulletTypes[0]);

			Singleton<GameSight>.Instance.UpdateSightColor();

			if (GameElementBullet.IsPowerUp(existingShot))
			{
				Singleton<ShotCounter>.Instance.AddCounter(1);
				SetBullet(0, existingShot);
				
				Singleton<GameSight>.Instance.UpdateSightColor();
			}

			_bulletTypes[1] = GetRandomColor(_bulletTypes[0]);

			SetBullet(1, _bulletTypes[1], true);

			_animationBlock = false;
		}

		public bool GetAnimationBlock()
		{
			return _animationBlock;
		}

		public Vector3 GetTopPointNest()
		{
			var pos = _birdObject[0].transform.position;

			return pos;
		}

		/// <summary>
		/// Editor-only outline of the tap area, drawn when _debugAreaTap is set. It reads the four
		/// markers directly rather than _nestPolyArray.
		/// </summary>
		private void OnDrawGizmos()
		{
			if (!_debugAreaTap)
			{
				return;
			}

			Gizmos.color = UnityEngine.Color.magenta;

			Gizmos.DrawLine(_topLeftArea.position,		_topRightArea.position);
			Gizmos.DrawLine(_topRightArea.position,		_bottomRightArea.position);
			Gizmos.DrawLine(_bottomRightArea.position,	_bottomLeftArea.position);
			Gizmos.DrawLine(_bottomLeftArea.position,	_topLeftArea.position);
		}

		/// <summary>
		/// Runs on level load. Bullets are set before _bulletTypes is allocated, and on the first
		/// load GetStoredBulletType allows for that array still being null. The array is then
		/// filled from the displayed bullets.
		/// </summary>
		private void InitNest()
		{
			_birdScaleFactor[0] = GameConsts.NestBirdScale;
			_birdScaleFactor[1] = 1 / _birdScaleFactor[0];

			ResetBulletPosition(true);

			SetBullet(0, GetRandomColor(BulletType.Undefined));
			SetBullet(1, (BulletType) GetStoredBulletType(), true);

			Singleton<GameSight>.Instance.UpdateSightColor();

			_bulletTypes = new BulletType[2];
			_bulletTypes[0] = _gameElementScript[0].CurrentBulletType;
			_bulletTypes[1] = _gameElementScript[1].CurrentBulletType;
		}

		/// <summary>
		/// Gameplay listeners live only between level ready and level complete or restart-init.
		/// </summary>
		private void SetListeners()
		{
			Singleton<GameEventManager>.Instance.GameboardMouseLBDown 	+= SetSwapFlag;
			Singleton<GameEventManager>.Instance.GameboardMouseLBUp 	+= SwapBirds;
			Singleton<GameEventManager>.Instance.LevelProceedAction 	+= CheckBirds;
			Singleton<GameEventManager>.Instance.BonusShotsUpdatedAction += CheckBonusBirds;
			Singleton<GameEventManager>.Instance.BirdZombieAction 		+= CheckBirds;
			Singleton<GameEventManager>.Instance.BirdLaunchAction 		+= UpdateBirds;
		}

		private void RemoveListeners()
		{
			Singleton<GameEventManager>.Instance.GameboardMouseLBDown 	-= SetSwapFlag;
			Singleton<GameEventManager>.Instance.GameboardMouseLBUp 	-= SwapBirds;
			Singleton<GameEventManager>.Instance.LevelProceedAction 	-= CheckBirds;
			Singleton<GameEventManager>.Instance.BonusShotsUpdatedAction -= CheckBonusBirds;
			Singleton<GameEventManager>.Instance.BirdZombieAction 		-= CheckBirds;
			Singleton<GameEventManager>.Instance.BirdLaunchAction 		-= UpdateBirds;
		}

		/// <summary>
		/// Press handler. A press outside the nest, during an animation, with fewer than 2 shots,
		/// or while a press is already pending clears the flag instead of setting it.
		/// </summary>
		private void SetSwapFlag(Vector3 point)
		{
			if(!InsideNestPoly(point)
				|| _animationBlock
				|| Singleton<ShotCounter>.Instance.GetCounter() < 2
				|| _swapFlag)
			{
				_swapFlag = false;

				return;
			}

			_swapFlag = true;
		}

		/// <summary>
		/// Release handler. It re-checks the same conditions at the release point, swaps the
		/// logical types, and animates each bird toward the other's slot. The visible swap happens
		/// in the callback, which redraws from the swapped _bulletTypes.
		/// </summary>
		private void SwapBirds(Vector3 point)
		{
			if(_swapFlag == false)
			{
				return;
			}

			_swapFlag = false;

			if(!InsideNestPoly(point)
				|| _animationBlock
				|| Singleton<ShotCounter>.Instance.GetCounter() < 2)
			{
				return;
			}

			var color       = _gameElementScript[0].CurrentBulletType;
			_bulletTypes[0] = _gameElementScript[1].CurrentBulletType;
			_bulletTypes[1] = color;

			_animationBlock = true;
			_moveCounter = 0;

			MoveBird(0, SwapAnimationCallback_1);
			MoveBird(1, SwapAnimationCallback_2);

			Singleton<GameEventManager>.Instance.ReportBirdSwap();
			GEvents.Report(new SwapBird());
		}

		private void SwapAnimationCallback_1()
		{
			SwapAnimationCallback();
		}

		private void SwapAnimationCallback_2()
		{
			SwapAnimationCallback();
		}

		/// <summary>
		/// Both swap callbacks share this counter, and only the fourth completion applies the
		/// result.
		/// </summary>
		private void SwapAnimationCallback()
		{
			_moveCounter++;

			if(_moveCounter > 3)
			{
				SetBullet(0, _bulletTypes[0]);
				SetBullet(1, _bulletTypes[1], true);

				ResetBird(0);
				ResetBird(1);

				SetBirdState(0, true);
				SetBirdState(1, true);

				Singleton<GameSight>.Instance.UpdateSightColor();

				_animationBlock = false;
			}
		}

		/// <summary>
		/// After a launch, the waiting type becomes the next one, and the waiting slot is refilled
		/// from the stack or with a random colour. Bird 0 stays hidden while bird 1 slides forward.
		/// </summary>
		private void UpdateBirds(BulletType type)
		{
			_bulletTypes[0] = _bulletTypes[1];
			_bulletTypes[1] = (BulletType) GetStoredBulletType();
			BulletTypeUpdateAction?.Invoke(type); 

			_animationBlock = true;

			_moveCounter = 0;

			SetBirdState(0, false);
			MoveBird(1, UpdateBirdsCallback);
		}

		/// <summary>
		/// Runs once both tweens of bird 1 finish. Bird 0 reappears with the new type; at 0 shots
		/// it is hidden again, and at 1 shot the waiting bird is hidden.
		/// </summary>
		private void UpdateBirdsCallback()
		{
			_moveCounter++;

			if (_moveCounter < 2) return;

			ResetBird(1);

			SetBirdState(0, true);

			SetBullet(0, _bulletTypes[0]);

			if (Singleton<ShotCounter>.Instance.GetCounter() == 0)
			{
				SetBirdState(0, false);
			}

			if (Singleton<ShotCounter>.Instance.GetCounter() == 1)
			{
				SetBirdState(1, false);
			}
			else
			{
				SetBirdState(1, true);

				SetBullet(1, _bulletTypes[1], true);
			}

			Singleton<GameSight>.Instance.UpdateSightColor();

			_animationBlock = false;
		}

		/// <summary>
		/// When bonus shots arrive while the waiting bird is hidden, refills that bird with a
		/// random colour. If bird 0 is hidden too, power-up events are re-enabled, level proceed is
		/// reported, and the new bird advances into slot 0 by the same move UpdateBirds uses.
		/// </summary>
		private void CheckBonusBirds()
		{
			if(!_birdObject[1].activeInHierarchy)
			{
				var shotsLeft = Singleton<ShotCounter>.Instance.GetShotsLeft ();

				if(shotsLeft <= 0) {return;}

				_birdObject[1].transform.localPosition = GameConsts.NestBirdPosition[1];

				ResetBird(1);

				SetBirdState(1, true);

				_bulletTypes[1] = GetRandomColor(BulletType.Undefined);

				SetBullet(1, _bulletTypes[1], true);

				if (_birdObject[0].activeInHierarchy)
				{
					return;
				}

				Singleton<PowerUpsController>.Instance.PowerUpsView.EnableEvents = true;

				Singleton<GameEventManager>.Instance.ReportLevelProceed();

				_birdObject[0].transform.localPosition = GameConsts.NestBirdPosition[0];

				ResetBird(0);

				SetBirdState(0, true);

				_bulletTypes[0] = _bulletTypes[1];
				_bulletTypes[1] = (BulletType) GetStoredBulletType();

				_animationBlock = true;

				_moveCounter = 0;

				SetBirdState(0, false);
				MoveBird(1, UpdateBirdsCallback);
			}
		}

		private void CheckBirds(GameElementZombie zombie)
		{
			CheckBirds();
		}

		private void CheckBirds()
		{
			StartCoroutine(CheckBirdsCoroutine());
		}

		/// <summary>
		/// Waits for the end of the frame, then replaces any active bird whose plain colour
		/// GameUtils reports as unavailable; types above 5 are skipped. Bird 0 gets a random
		/// colour, and bird 1 the next stored or random one.
		/// </summary>
		private IEnumerator CheckBirdsCoroutine()
		{
			yield return new WaitForEndOfFrame();

			if(_birdObject[0].activeInHierarchy && (int) _bulletTypes[0] <= 5 && CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.IsColorAvailable((Color) _bulletTypes[0]) == false)
			{
				_bulletTypes[0] = GetRandomColor(_bulletTypes[1]);

				SetBullet(0, _bulletTypes[0]);
				Singleton<GameSight>.Instance.UpdateSightColor();
			}

			if(_birdObject[1].activeInHierarchy && (int) _bulletTypes[1] <= 5 && CalveVel.Helpers.Singleton.Singleton<GameUtils>.Instance.IsColorAvailable((Color) _bulletTypes[1]) == false)
			{
				_bulletTypes[1] = (BulletType) GetStoredBulletType();

				SetBullet(1, _bulletTypes[1], true);
			}

			// Drops stored colours that are no longer available. Clearing entry 0 while entry 1 is
			// still set makes the next pop return a random colour and move entry 1 down.
			if(_storedType[0] != null && !Singleton<GameUtils>.Instance.IsColorAvailable((Color) _storedType[0]))
			{
				_storedType[0] = null;
			}

			if(_storedType[1] != null && !Singleton<GameUtils>.Instance.IsColorAvailable((Color) _storedType[1]))
			{
				_storedType[1] = null;
			}
		}

		/// <summary>
		/// After bird 0's two tweens, the old waiting type is pushed onto the stack, the old next
		/// type becomes the waiting one, slot 0 shows the power-up, and one shot is added.
		/// </summary>
		private void SetPowerUpCallback()
		{
			_moveCounter++;

			if (_moveCounter < 2) return;

			ResetBird(0);

			SetBirdState(0, true);
			SetBirdState(1, true);

			StoreBulletType((int) _gameElementScript[1].CurrentBulletType);

			// This is read before SetBullet(0) below, so it is still the colour bird 0 showed
			// before the power-up.
			_bulletTypes[1] = _gameElementScript[0].CurrentBulletType;

			SetBullet(1, _bulletTypes[1], true);
			SetBullet(0, _bulletTypes[0]);

			Singleton<ShotCounter>.Instance.AddCounter(1);
			Singleton<GameSight>.Instance.UpdateSightColor();

			_animationBlock = false;
		}

		/// <summary>
		/// Works like SetPowerUpCallback, except the waiting power-up goes to the stored callback
		/// with a count of 1 instead of onto the stack, and no shot is added.
		/// </summary>
		private void ReturnPowerUpCallback()
		{
			_moveCounter++;

			if (_moveCounter < 2) return;

			ResetBird(0);

			if (_storedCallback != null)
			{
				_storedCallback.Invoke(_bulletTypes[1], 1);
				_storedCallback = null;
			}
			
			SetBirdState(0, true);
			SetBirdState(1, true);

			_bulletTypes[1] = _gameElementScript[0].CurrentBulletType;

			SetBullet(1, _bulletTypes[1], true);
			SetBullet(0, _bulletTypes[0]);

			Singleton<GameSight>.Instance.UpdateSightColor();

			_animationBlock = false;
		}

		/// <summary>
		/// Takes away the shot the power-up added. Bird 0 is shown if any shot remains, and the
		/// waiting bird only if more than one does.
		/// </summary>
		private void RemovePowerUpCallback()
		{
			_moveCounter++;

			if (_moveCounter < 2) return;

			ResetBird(1);

			Singleton<ShotCounter>.Instance.AddCounter(-1);
			
			if (Singleton<ShotCounter>.Instance.GetCounter() > 0)
			{
				// bring up a first bubble
				SetBirdState(0, true);
				SetBullet(0, _bulletTypes[0]);
				
				Singleton<GameSight>.Instance.UpdateSightColor();
			}

			if (Singleton<ShotCounter>.Instance.GetCounter() > 1)
			{
				SetBirdState(1, true);
				SetBullet(1, _bulletTypes[1], true);
				
				Singleton<GameSight>.Instance.UpdateSightColor();
			}
			else
			{
				SetBirdState(1, false);
			}

			_animationBlock = false;
		}

		private void SetBirdState(int birdIndex, bool state)
		{
			_birdObject[birdIndex].SetActive(state);
		}

		/// <summary>
		/// Does nothing for an inactive bird, so its callback is not run. Otherwise it tweens
		/// position and scale over 0.1 s, both with the same callback and both targeted at this
		/// controller.
		/// </summary>
		private void MoveBird(int birdId, TweenCallback callback)
		{
			if(!_birdObject[birdId].activeInHierarchy)
			{
				return;
			}

			_birdPosition[1 - birdId] = _birdObject[1 - birdId].transform.position;

			var currentBird = _birdObject[birdId];

			currentBird.transform.DOMove(_birdPosition[1 - birdId], 0.1f)
				.OnComplete(callback)
				.SetTarget(gameObject);

			currentBird.transform.DOScale(new Vector3(_birdScaleFactor[birdId], _birdScaleFactor[birdId], 1), 0.1f)
				.OnComplete(callback)
				.SetTarget(gameObject);
		}

		/// <summary>
		/// Snaps the bird back to its own cached slot at normal scale.
		/// </summary>
		private void ResetBird(int birdId)
		{
			_birdObject[birdId].transform.position = _birdPosition[birdId];
			_birdObject[birdId].transform.localScale = Vector3.one;
		}

		/// <summary>
		/// An existing entry 0 moves to entry 1, overwriting it, so at most two types are kept and
		/// the newest is popped first.
		/// </summary>
		private void StoreBulletType(int? type)
		{
			if (_storedType[0] != null)
			{
				_storedType[1] = _storedType[0];
			}

			_storedType[0] = type;
		}

		/// <summary>
		/// Pops the newest stored type, or draws a random colour against the waiting type when the
		/// stack is empty. Storing A then B gives [B, A], so pops return B, then A, then random
		/// colours.
		/// </summary>
		private Color GetStoredBulletType()
		{
			var color = _storedType[0] != null ? (Color) _storedType[0].Value : (Color) GetRandomColor(_bulletTypes == null ? BulletType.Undefined : _bulletTypes[1]);

			if (_storedType[1] != null)
			{
				_storedType[0] = _storedType[1];
				_storedType[1] = null;
			}
			else
			{
				_storedType[0] = null;
			}

			return color;
		}

		/// <summary>
		/// Only slot 0 reports its type to GameEventManager, flagged as a power-up when above 5.
		/// Callers pass small = true for slot 1.
		/// </summary>
		private void SetBullet(int index, BulletType type, bool small = false)
		{
			if (index == 0)
			{
				Singleton<GameEventManager>.Instance.ReportPowerupActive(type, (int) type > 5);	
			}
				
			_gameElementScript[index].SetBullet(type, small);
		}

		private BulletType GetRandomColor(BulletType existingType)
		{
			return _colorSelector.GetNextColor(existingType);
		}

		public override void Dispose()
		{
			if(Singleton<GameEventManager>.Exist)
			{
				RemoveListeners();

				Singleton<GameEventManager>.Instance.LevelLoadedAction 			-= InitNest;
				Singleton<GameEventManager>.Instance.LevelCompleteAction 		-= RemoveListeners;
				Singleton<GameEventManager>.Instance.LevelRestartInitAction 	-= RemoveListeners;
			}

			BulletTypeUpdateAction = null;
			
			base.Dispose();
		}

		/// <summary>
		/// Even-odd ray test: every edge that straddles p.y and lies to the right of p flips
		/// inside. The straddle check keeps the denominator from being zero. A Vector3 argument is
		/// narrowed to its x and y.
		/// </summary>
		private bool InsideNestPoly(Vector2 p)
		{
			var inside = false;

			for(int i = 0, j = _nestPolyArray.Length - 1; i < _nestPolyArray.Length; j = i++)
			{
				if(((_nestPolyArray[i].y > p.y) != (_nestPolyArray[j].y > p.y)) && (p.x < (_nestPolyArray[j].x - _nestPolyArray[i].x) * (p.y - _nestPolyArray[i].y) / (_nestPolyArray[j].y - _nestPolyArray[i].y) + _nestPolyArray[i].x))
				{
					inside = !inside;
				}
			}

			return inside;
		}
	}
}
