/*
 * Places the player's avatar on the map, animates it between level points and scrolls the map
 * panel to keep points in view. Setting Progress resets every map control and calls ApplyProgress,
 * which reads navigation context flags to choose one path: the end-of-location animation, standing
 * at the portal, an animated move between levels, or placing the avatar at the active level. An
 * animated move runs as the show-queue item "keyAnimStarsOnMap". It plays star, avatar-tween and
 * open-control animations, then AfterAnimDelay completes the item, raises AnimationCompleted and
 * lifts the UI blocker. AllMapControls reads the current location, so SetLocation must come before
 * Progress or any move. Scrolling and friend-avatar work requested while the object is inactive is
 * stored in flags and replayed in OnEnable.
 */
using System;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;
using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Users;
using BubbleBirds5.View.Facebook;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Map;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Model.Level;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Queue;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;


namespace BubbleBirds5.View.Map
{
	public class MapProgressView : MonoBehaviour
	{


        #region Variables

        /// <summary>
        /// Stop only does its work while this is false, and sets it back to true.
        /// </summary>
        private bool _stoped = true;
        /// <summary>
        /// Friend avatars keyed by the control they stand on. SetProgress skips controls already
        /// present, so each control holds at most one friend avatar.
        /// </summary>
        private Dictionary<MapControl, AvatarControl> _avatars = new Dictionary<MapControl, AvatarControl>();

		[SerializeField] UIScrollView _mapScrollView;
		[SerializeField] UIPanel _mapScrollViewPanel;
		[SerializeField] AvatarControl _avatarControlPrefab;

		MapProgress _progress;
		/// <summary>
		/// The local player's avatar. It is placed at Current's AvatarTransform and tweened between
		/// points, and friend avatar copies are created under its parent.
		/// </summary>
		[SerializeField] AvatarControl _avatarControl;

		private User _userData;

		private bool _scroll;
		private LocationViewManager _curLocation;

		/// <summary>
		/// Friend to control ID. It is kept so OnEnable can rebuild avatars if the data arrived
		/// while the object was inactive.
		/// </summary>
		private Dictionary<User, string> _friendsProgress;
		/// <summary>
		/// Set when friend data arrives while the GameObject is inactive. SetProgress clears it.
		/// </summary>
		private bool _progressUpdate;

		private Transform[] _transformPointMove;

		#endregion
		//--------------------------------------------------
		#region Properties


		public event Action AnimationCompleted;

        public Transform MapPanel
        {
            get { return _mapScrollViewPanel.transform; }
        }
        

		public MapProgress Progress
		{
			get { return _progress; }
			// Every control is disabled and deactivated first, so no state from an earlier
			// progress survives. ApplyProgress then re-enables the levels up to the last opened
			// one.
			set
			{

				for (int i = 0; i < AllMapControls.Count; i++)
                {
					AllMapControls[i].Enabled = false;
					AllMapControls[i].Active = false;
				}

				_progress = value;
				ApplyProgress();
			}
		}

		/// <summary>
		/// The point the avatar stands on. MoveToCurrentControlPoint, Scroll, Next and
		/// CentredOnCurrentLevel all read it, so it must be set before they are called.
		/// </summary>
		public MapControl Current { get; set; }

		public User User
		{
			get { return _userData; }
			set
			{
				_userData = value;
				_avatarControl.SetUser(_userData, false);
			}
		}
		/// <summary>
		/// Returns null without a Current. From the second-to-last control it returns the last
		/// control directly; otherwise it finds the control whose ID is the level that follows
		/// Current in the level container. With 10 controls and Current at index 8, the result is
		/// index 9.
		/// </summary>
		public MapControl Next
		{
			get
			{
				if (Current == null) return null;

				var NextFileData = LevelController.Instance.Container.GetNextFileData(Current.ID);

				return (Current == AllMapControls[AllMapControls.Count - 2] ? AllMapControls[AllMapControls.Count-1] : AllMapControls.Find(x => x.ID.Equals(NextFileData.LevelID)));
			}
		}

		private bool ActiveScrollMap
		{
			get { return _mapScrollView.enabled; }
		}
		/// <summary>
		/// Read from the current location on every access, so it throws until SetLocation has been
		/// called.
		/// </summary>
		private List<MapControl> AllMapControls
		{
			get
			{
				return _curLocation.AllPlanetPointControl; 
			}
		}
		#endregion
        //--------------------------------------------------
        #region Methods


        public void SetLocation(LocationViewManager location)
		{
			_curLocation = location;
			// Captures the scroll bounds and view size at this moment. Later centering clamps
			// against these values until the next SetLocation.
			RecalculateLimitOffest();
		}


		/// <summary>
		/// lastLevelNumber is the last opened element's level number, and currentLevelNumber is the
		/// one after it. The if/else chain below picks exactly one placement path, checked in
		/// order.
		/// </summary>
		public void ApplyProgress()
		{
			var currentProgress = Progress.LastOpenedElementProgress;
			var currentMapElementID = currentProgress.MapElementID;
			int lastLevelNumber = currentProgress.GetLevelNumber();
            int currentLevelNumber = lastLevelNumber + 1;
          
	        PlayAnimMyAvatar();
			UpdateMapControlState(lastLevelNumber);

			// The level the player is returning from. levelIndex is -1 when it is absent, so the
			// location-membership test gets -1.
			var levelID = NavigationManager.Instance.GetContextValue("LevelProgressID") as string;

            int levelIndex = (!string.IsNullOrEmpty(levelID)) ? LocationDBInfoProvider.LevelIdToNumber(levelID) : -1;

			var currentLocationModel = GetCurrentLocationModel();


            bool isCurrentLocationLevel = currentLocationModel.StaticData.IsLevelBelongsLocation(levelIndex);
			// The flag is read and removed at once, so the move animation plays only once per
			// navigation.
			bool isNeedAnimMoveNextLevels = NavigationManager.Instance.Context.Contains("NeenAnimMoveNextLevel");
			NavigationManager.Instance.Context.Remove("NeenAnimMoveNextLevel");

			// On a passed location with an EndGame or EndLocation flag, the avatar is placed on
			// the returned level and the UI is blocked. The location-end animation plays, then the
			// UI is unblocked and the avatar animates to the portal. Without either flag it just
			// stands at the portal.
			if (currentLocationModel.CurrentState == LocationState.Passed)
			{
				bool isEndGame = NavigationManager.Instance.Context.Contains("EndGame");
				bool isEndLocation = NavigationManager.Instance.Context.Contains("EndLocation");
				bool isEnd = isEndGame || isEndLocation;

				if (isEnd)
				{
					var nextControl = MapViewController.Instance.Portal;
					var curControl = GetMapControlByLevelID(levelID);

					

					// Current must be set before MoveToCurrentControlPoint, which positions the
					// avatar from it.
					Current = curControl;
					MoveToCurrentControlPoint(true);

					Current.Active = true;
					Current.Enabled = true;

					var blockerUIActive = new GE_Map.BlockerUIActive();
					blockerUIActive.sender = this;
					blockerUIActive.active = true;
					GEvents.Report(blockerUIActive);

					MapViewController.Instance.PlayAnimEndLocation(() =>
					{
						var blockerUIEnd = new GE_Map.BlockerUIActive();
						blockerUIEnd.sender = this;
						blockerUIEnd.active = false;
						GEvents.Report(blockerUIEnd);

						GoTo(curControl, nextControl);
					});

				}
				else
				{ 
					Current = MapViewController.Instance.Portal;
					MoveToCurrentControlPoint(true);
					MapViewController.Instance.Portal.OpenDoor(false);
				}
			}
			else if(isNeedAnimMoveNextLevels  && !string.IsNullOrEmpty(levelID) && currentMapElementID != levelID && isCurrentLocationLevel != false)
			{
				// Consumed here so a later ApplyProgress does not replay the same move.
				NavigationManager.Instance.RemoveContextValue("LevelProgressID");
				MoveAnimatedBetweenLevels(lastLevelNumber);
			}
			else if (currentLevelNumber == currentLocationModel.StaticData.LevelIndexStart)
			{
				MoveToActiveLevel(LocationDBInfoProvider.LevelNumberToID(currentLevelNumber));
			}
			else if (currentProgress.State == MapElementProgressState.Finished)
			{
				MoveAnimatedBetweenLevels(currentLevelNumber);
			}
			else
			{
				MoveToActiveLevel(currentMapElementID);
            }

			// Applied after whichever branch ran.
			_avatarControl.MyUser = true;
			_avatarControl.Active = true;

        }

		public void SetFriendsProgress(Dictionary<User, string> progress)
		{
			_friendsProgress = progress;
			// Unity cannot start a coroutine on an inactive GameObject, so the work is deferred to
			// OnEnable.
			if (!gameObject.activeInHierarchy)
			{
				_progressUpdate = true;
			}
			else
			{
				StartCoroutine(SetProgress(_friendsProgress));
			}
		}
		#endregion

		//test ICONS ANIMATION 
		[ContextMenu("Test Hint")] 
		private void TestHint()
		{ 
			PlayRecourceHintAnimation(TypeReward.InventorySprout, TestCallback); 
		}
		private void TestCallback()
		{ 
			Debug.Log("Test PlayRecourceHintAnimation callback"); 
		}

		/// <summary>
		/// Builds a new model from static data on each call, so its state reflects the data at that
		/// moment.
		/// </summary>
		private ILocationModel GetCurrentLocationModel()
		{
			var locationStaticData = 
				LocationDataBase.Instance.GetLocationStaticDataByLocationName(_curLocation.MainLocation.LocationName);

			var locationModel = LocationFactory.CreateLocationModel(locationStaticData);

			return locationModel;
		}

		/// <summary>
		/// Enables level controls in list order and stops at the first number above
		/// lastLevelNumber, which relies on the list being ascending. Non-level controls are
		/// skipped without stopping the loop. Example: with last level 5, levels 1 to 5 are enabled
		/// and the loop ends at 6.
		/// </summary>
		private void UpdateMapControlState(int lastLevelNumber)
		{
			foreach (var mapControl in AllMapControls)
			{
				var isLevel = mapControl is Map.Controls.LevelControl;
				if (!isLevel) continue;
			
				var levelID = mapControl.ID;
				var levelNumber = LocationDBInfoProvider.LevelIdToNumber(levelID);

				if(levelNumber <= lastLevelNumber)
				{
					mapControl.Enabled = true;
				}
				else
				{
					break;
				}
		
            }


		}

		/// <summary>
		/// The argument is the target level, and the container's previous level is the start. If
		/// either lookup is null, both start and target become the last control. GoTo then gets the
		/// same control twice, so no animation runs and the avatar is simply placed there.
		/// </summary>
		private void MoveAnimatedBetweenLevels(int lastLevelNumber)
		{

			var nextLevelFileData = LevelController.Instance.Container.GetLevelFileData(lastLevelNumber);
			var currentLevelFileData = LevelController.Instance.Container.GetPreviousFileData(lastLevelNumber);

			MapControl nextControlPoint;
			if (currentLevelFileData != null && nextLevelFileData != null)
			{
				nextControlPoint = AllMapControls.Find(x => x.ID == nextLevelFileData.LevelID);
			}
			else
			{
				var lastLevelID = AllMapControls[AllMapControls.Count - 1].ID;
				currentLevelFileData = LevelController.Instance.Container.GetLevelFileData(lastLevelID);
				nextControlPoint = AllMapControls[AllMapControls.Count - 1];
			}

			if (currentLevelFileData != null)
			{
				var currentControlPoint = AllMapControls.Find(x => x.ID == currentLevelFileData.LevelID);
				Current = currentControlPoint;
				MoveToCurrentControlPoint(true);
				GoTo(currentControlPoint, nextControlPoint);
			}
		}

		/// <summary>
		/// Falls back to the last control when the ID is not found. The camera target is the level
		/// loaded in LevelController, replaced by MapController's centered level when one is
		/// requested. The avatar is still placed at Current, and with no target the view centers on
		/// Current.
		/// </summary>
		private void MoveToActiveLevel(string currentMapElementID)
		{
			var control = AllMapControls.Find(x => x.ID == currentMapElementID);
			if (control == null)
			{
				control = AllMapControls[AllMapControls.Count - 1];
			}
			Current = control;
			Current.Enabled = true;
			Current.Active = true;

			bool needToCenterOnLevel = MapController.Instance.IsNeedToCenterOnLevel;

			MapControl moveToControl = null;

			if (LevelController.Instance != null && LevelController.Instance.CurrentLevel != null)
			{
				var levelID = LevelController.Instance.CurrentLevel.ID;
				moveToControl = AllMapControls.Find(x => x.ID == levelID);
			}

			if (needToCenterOnLevel)
			{

				var levelID = MapController.Instance.CenteredLevelID;
				moveToControl = AllMapControls.Find(x => x.ID == levelID);
			}

			if (moveToControl != null)
			{
				CenterOnBtn(moveToControl.transform, true);
				_avatarControl.transform.position = Current.AvatarTransform.position;
			}
			else
			{		
				MoveToCurrentControlPoint(instant: true);
			}

			if (needToCenterOnLevel)
			{
				// The one-time center request is cleared after use.
				MapController.Instance.SetDefaultLocationData();
			}
        }

		/// <summary>
		/// A fast call runs the callback at once, before the jump. A slow call stores it for
		/// CompleteCentred, and a second slow call replaces one still pending.
		/// </summary>
		public void OnCenterElementMap(Transform point, Action callback,  bool isFast = true)
		{

			if (isFast)
			{
				if (callback != null) callback();
			}
			else
			{
				_callbackCentred = callback;
			}


			CenterOnBtn(point, fast: isFast);
        }
		Action _callbackCentred;



		public void CentredOnCurrentLevel(Action callback, float speed = 1f)
		{
			// A null callback leaves an earlier pending callback in place.
			if (callback != null) _onCompleteCenteredCurrentLevel = callback;
            CenterOnBtn(Current.transform, false, speed);
        }
		Action _onCompleteCenteredCurrentLevel;


		/// <summary>
		/// Collects every control whose level rewards include the type and picks the one nearest in
		/// level number to Progress.Last; on a tie the earlier control is kept. Example: current 12
		/// with rewards at 8 and 15 gives offsets 4 and 3, so 15 is centered. A control with two
		/// matching rewards is added twice. If nothing matches, there is no centering and no
		/// callback.
		/// </summary>
		public void PlayRecourceHintAnimation(TypeReward rewardType, Action callback)
		{
			List<MapControl> levelControlContainingCurrentRecource = new List<MapControl>();
			MapControl nearestControl = null;

			int currentLevelNumber = Progress.Last.GetLevelNumber();
			int minLevelOffset = 1000;

			foreach (var control in AllMapControls)
			{

				// An exception while reading a control's level data skips the rest of that control
				// instead of ending the search.
				try
				{
					//get level data 
					var levelData = LevelController.Instance.Container.GetLevel(control.ID);

					//checkRewardType
					foreach(var reward in levelData.Value.LevelRewards)
					{
						if (reward.type == rewardType)
						{
							levelControlContainingCurrentRecource.Add(control);

							int offset = Mathf.Abs(currentLevelNumber - levelData.Value.GetLevelNumber());

							if (offset < minLevelOffset )
							{
								minLevelOffset = offset;
								nearestControl = control;
							}

						}
					}
				}
				catch
				{

				}
				

			}


			if(nearestControl != null)
			{
				CenterOnBtn(nearestControl.transform, true);
				StartCoroutine(StartHintAnimation(levelControlContainingCurrentRecource, callback));
			}
			
		}

		/// <summary>
		/// Starts the hint on each level control 0.1 s apart. Only the last list item gets the
		/// callback, so the callback does not fire when that item is not a LevelControl.
		/// </summary>
		IEnumerator StartHintAnimation(List<MapControl> controlsList, Action callback )
		{
			int counter = 0;
			int lastItemId = controlsList.Count - 1;
			foreach (var control in controlsList)
			{
				if(control is BubbleBirds5.View.Map.Controls.LevelControl)
				{
					var levelControl = control as Map.Controls.LevelControl;		
					levelControl.PlayRewardHintAnimation(counter == lastItemId ? callback : null);
				}
				yield return new WaitForSeconds(0.1f);
				counter++;
			}
		}


		/// <summary>
		/// Creates at most one avatar per frame. Each copy starts with Active false and sits at its
		/// control's avatar point.
		/// </summary>
		private IEnumerator SetProgress(Dictionary<User, string> progress)
		{
			_progressUpdate = false;
			foreach (var item in progress)
			{
                var mapControl = AllMapControls.Find(x => x.ID == item.Value);
				if (mapControl != null)
				{
					if (_avatars.ContainsKey(mapControl))
					{
						continue;
					}

					var avatarCopy = NGUITools.AddChild(_avatarControl.transform.parent.gameObject, _avatarControlPrefab.gameObject);
					var avatar = avatarCopy.GetComponent<AvatarControl>();

					avatar.SetUser(item.Key, false);
					avatar.Active = false;
					avatar.transform.position = mapControl.AvatarTransform.position;

					_avatars.Add(mapControl, avatar);
				}
				yield return null;
			}
		}
        #region Move animation between points
        [ContextMenu("Test anim move")]
		private void TestGoTo()
		{
			GoTo("Level 1", "Level 2");
		}

		/// <summary>
		/// IDs that are not found become null, and AnimGoToControl then finishes at once without
		/// animating.
		/// </summary>
		public void GoTo(string fromID, string toID)
        {
            MapControl fromControl = AllMapControls.Find(x => x.ID == fromID);
            MapControl toControl = AllMapControls.Find(x => x.ID == toID);
            AnimGoToControl(fromControl, toControl);
        }

		public void GoTo(MapControl fromControl, MapControl toControl)
		{
			AnimGoToControl(fromControl, toControl);
		}

		void AnimGoToControl(MapControl fromControl, MapControl toControl)
        {
            // With a null end nothing animates, but the non-null control still gets its final
            // state and AfterAnimDelay still runs.
            if (fromControl == null || toControl == null)
            {
                OnEndAnimationOpenControl(fromControl, toControl);
                return;
            }
            // When both ends are the same control nothing happens: no queue item, no blocker and
            // no AnimationCompleted.
            if (fromControl != toControl)
            {
                Current = fromControl;
                fromControl.Active = true;
                fromControl.Enabled = true;
                toControl.Active = false;
                toControl.Enabled = false;
                MoveToCurrentControlPoint(true);

                // The key must match the one AfterAnimDelay and OnDisable complete. The step runs
                // only when the queue reaches it, with 6 passed as the registration value.
                ShowQueueController.Instance.RegisterItem("keyAnimStarsOnMap", data =>
                {
                    // Releases any press on the scroll view so a drag cannot fight the animation.
                    _mapScrollView.Press(false);
                    var blocker = new GE_Map.BlockerUIActive();
                    blocker.idSender = GetType().ToString();
                    blocker.active = true;
                    GEvents.Report(blocker);
                    if (fromControl is Map.Controls.LevelControl)
                    {
                        Map.Controls.LevelControl prevLevel = fromControl as Map.Controls.LevelControl;
                        prevLevel.ShowAnimationNewStars(() =>
                        {
                            prevLevel.LevelProgress.ResetOldStars();
                            // In the meta game, a move to "lastElement" skips the avatar move and
                            // only finishes the queue step.
                            if (MetaGameController.Instance.IsMetaGameActive && toControl.ID == "lastElement")
                            {
                                StartCoroutine(AfterAnimDelay());
                            }
                            else
                            {
                                OnEndAnimStars(fromControl, toControl);
                            }
                        });
                    }
                    else
                    {
                        OnEndAnimStars(fromControl, toControl);
                    }
                }, 6);

            }
        }

		/// <summary>
		/// A friend avatar standing on Current is hidden so it does not overlap the player. The
		/// avatar jumps to the point, and scrolling is deferred while the object is inactive.
		/// </summary>
		public void MoveToCurrentControlPoint(bool instant = true)
		{
			if (Current != null)
			{
				if (_avatars.ContainsKey(Current))
				{
					NGUITools.SetActive(_avatars[Current].gameObject, false);
				}

				_avatarControl.transform.position = Current.AvatarTransform.position;
				Scroll(instant);
			}
		}

		private void OnEndAnimStars(MapControl fromControl, MapControl toControl)
		{
			// The avatar tween and the open-control animation start together. Completion waits
			// only on the open animation.
			AnimatePlayerMove(fromControl, toControl);
			PlayAnimationOpenControl(fromControl, toControl, () =>
			{
				OnEndAnimationOpenControl(fromControl, toControl);
			});
		}

        /// <summary>
        /// Nothing happens without fromControl. Friends at both ends are hidden, then the one at
        /// Current (here the start control) is shown again because the player leaves it.
        /// </summary>
        private void AnimatePlayerMove(MapControl fromControl, MapControl toControl, Action onComplete= null)
        {
            if (fromControl != null)
            {
                if (_avatars.ContainsKey(fromControl))
                {
                    NGUITools.SetActive(_avatars [fromControl].gameObject, false);
                }

                if (_avatars.ContainsKey(toControl))
                {
                    NGUITools.SetActive(_avatars [toControl].gameObject, false);
                }

                if (_avatars.ContainsKey(Current))
                {
                    NGUITools.SetActive(_avatars[Current].gameObject, true);
                }

                StopAnimMyAvatar();
                // Converted to the parent's local space because the tween animates localPosition.
                Vector3 targetPosition = _avatarControl.transform.parent.InverseTransformPoint(toControl.AvatarTransform.position);
                // Earlier tweens on the avatar are killed so two moves cannot drive it at once.
                DOTween.Kill(_avatarControl.gameObject);
                DOTween.To(() => _avatarControl.transform.localPosition,
                    x =>_avatarControl.transform.localPosition = x, 
                    targetPosition, 1f)
                    .OnComplete(() =>
                        {
                            PlayAnimMyAvatar();
                            if(onComplete != null)
                                onComplete();
                        })
                      .SetTarget(_avatarControl.gameObject);
            }
        }
        /// <summary>
        /// Marks the start level completed and the target level current. onComplete runs after the
        /// target's animation, or at once when the target is not a level.
        /// </summary>
        private void PlayAnimationOpenControl(MapControl fromControl, MapControl toControl, Action onComplete)
        {
            Map.Controls.LevelControl fromLevelControl = fromControl as Map.Controls.LevelControl;
            if (fromLevelControl != null)
            {
                fromLevelControl.ShowAnimControl(BubbleBirds5.View.Map.Controls.LevelControl.StateBtn.completed);
            }
            if (toControl is Map.Controls.LevelControl)
            {
                Map.Controls.LevelControl toLevelControl = toControl as Map.Controls.LevelControl;

                toLevelControl.ShowAnimControl(BubbleBirds5.View.Map.Controls.LevelControl.StateBtn.current, () =>
                {
                    if (onComplete != null)
                        onComplete();
                });
            }
            else
            {
                if (onComplete != null)
                    onComplete();
            }

        }
        /// <summary>
        /// Leaves the start enabled but inactive, and makes the target enabled, active and Current.
        /// </summary>
        private void OnEndAnimationOpenControl(MapControl fromControl, MapControl toControl)
        {
            if (fromControl != null)
            {
                fromControl.Active = false;
                fromControl.Enabled = true;
            }
            if (toControl != null)
            {
                toControl.Active = true;
                toControl.Enabled = true;
                Current = toControl;
            }

            StartCoroutine(AfterAnimDelay());
        }

        /// <summary>
        /// After 0.5 s it completes the queue step and raises AnimationCompleted. 0.1 s later it
        /// lifts the blocker, using the same idSender that AnimGoToControl blocked with.
        /// </summary>
        IEnumerator AfterAnimDelay()
        {
            yield return new WaitForSeconds(0.5f);
            ShowQueueController.Instance.CompletedItem("keyAnimStarsOnMap");
            if (AnimationCompleted != null)
            {
                AnimationCompleted();
            }
            _mapScrollView.Press(false);
            yield return new WaitForSeconds(0.1f);
            var blocker = new GE_Map.BlockerUIActive() { idSender = GetType().ToString(), active = false };
            GEvents.Report(blocker);
        }
		private void StopAnimMyAvatar()
		{
			_avatarControl.SetStateAnimIdle(false);
        }

		private void PlayAnimMyAvatar()
		{
			_avatarControl.SetStateAnimIdle(true);
        }
        #endregion

        #region Scroll
        private float limitYBottom;
		private float limitYTop;

		Bounds scrollBounds;
		Vector2 sizeView;

		/// <summary>
		/// The limits are view-center positions inset by half the view height from the content
		/// bounds. Example: bounds from -2000 to 500 with a view height of 800 give -1600 and 100.
		/// </summary>
		private void RecalculateLimitOffest()
		{
			scrollBounds = _mapScrollView.bounds;
			sizeView = _mapScrollViewPanel.GetViewSize();

			limitYBottom = scrollBounds.min.y + sizeView.y / 2;
			limitYTop =  scrollBounds.max.y  - sizeView.y / 2;
		}

		private void Scroll(bool instant)
		{
			if (NGUITools.GetActive(gameObject))
			{
				CenterOnBtn(Current.transform, instant);
			}
			else
			{
				// Replayed by OnEnable with an instant scroll.
				_scroll = true;
			}
		}

		/// <summary>
		/// Converts the target to panel-local space and pins the axes that cannot scroll. It clamps
		/// y to the limits, then moves the panel to the negated position.
		/// </summary>
		private void CenterOnBtn(Transform btnTransform, bool fast = false, float speed = -1f)
		{
			// A fast jump ignores this value. Otherwise it is the given speed or 2.3 by default,
			// passed to SpringPanel.Begin as its strength.
			float time = fast ? 10000f : speed < 0 ? 2.3f : speed;
			UIScrollView view = _mapScrollView;

			Vector3 localPos = _mapScrollViewPanel.cachedTransform.InverseTransformPoint(btnTransform.position);

			if (!view.canMoveHorizontally)
			{
				var cachePos =  _mapScrollViewPanel.cachedTransform.localPosition;
				localPos.x = cachePos.x;
			}
			if (!view.canMoveVertically)
			{
				localPos.y =  _mapScrollViewPanel.cachedTransform.localPosition.y;
			}

			//Limit offset
			if (localPos.y < limitYBottom)
			{
				localPos.y = limitYBottom;
			}
			else if (localPos.y > limitYTop)
			{
				localPos.y = limitYTop;
			}

			if (fast)
			{
				FastCentred(-localPos);
			}
			else
			{
				SpringPanel.Begin(_mapScrollViewPanel.cachedGameObject, -localPos, time).onFinished += CompleteCentred;
			}
		}
		/// <summary>
		/// Moves the panel and sets the clip offset to the opposite amount, so the clip region
		/// stays over the same content. This path does not call CompleteCentred, so _scroll and any
		/// stored callbacks stay as they are.
		/// </summary>
		void FastCentred(Vector3 target)
		{
			_mapScrollViewPanel.transform.localPosition = target;
			_mapScrollViewPanel.clipOffset = - target;
		}
		void CompleteCentred()
		{
			SpringPanel springPanel =  _mapScrollViewPanel.cachedGameObject.GetComponent<SpringPanel>();

			if (springPanel != null)
			{
				// The handler is removed so repeated springs on the reused SpringPanel do not add
				// it again.
				springPanel.onFinished -= CompleteCentred;
			}
			_mapScrollView.Scroll(0.01f);

			 // The one-shot callbacks from OnCenterElementMap and CentredOnCurrentLevel are
			 // cleared after use.
			 if (_callbackCentred != null)
			{
				_callbackCentred();
				_callbackCentred = null;
			}

			if (_onCompleteCenteredCurrentLevel != null)
			{
				// Copied and cleared before the call, so the callback can register a new centering
				// without it being erased.
				var onCompleteCentered = _onCompleteCenteredCurrentLevel;
				_onCompleteCenteredCurrentLevel = null;
				onCompleteCentered();
			}

			_scroll = false;
		}
		#endregion




		#region Unity methods
		/// <summary>
		/// Stops coroutines and this object's tweens, then moves Current to Next and scrolls there
		/// with a spring.
		/// </summary>
		public void Stop()
		{
			if (!_stoped)
			{		
				_stoped = true;
				StopAllCoroutines();
                DOTween.Kill(gameObject);
				Current = Next;	
				if (Current != null)
				{
					Current.Active = true;
				}
				MoveToCurrentControlPoint(false);
            }
		}
		void OnEnable()
		{
            GEvents.AddListener<GE_Common.ConnectToFacebook>(OnConnectToFB);
			GEvents.AddListener<GE_Map.CentredMapOnPoint>(OnCentredMap);
			// Replays friend-avatar and scroll work that was requested while the object was
			// inactive.
			if (_progressUpdate)
			{
				StartCoroutine(SetProgress(_friendsProgress));
			}
			if (_scroll)
			{
				Scroll(true);
			}
		}



		void OnDisable()
		{
            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(OnConnectToFB);
			GEvents.RemoveListener<GE_Map.CentredMapOnPoint>(OnCentredMap);

			// Completes the queue step, so the queue is not left waiting when the view is disabled
			// mid-animation.
			if (ShowQueueController.GetInstance() != null)
			{
				ShowQueueController.Instance.CompletedItem("keyAnimStarsOnMap");
			}
			
		}

		void OnCentredMap(GE_Map.CentredMapOnPoint data)
		{
			CenterOnBtn(data.Point, data.FastCentred, data.Speed);
		}
        void OnConnectToFB(GE_Common.ConnectToFacebook data)
		{
            MoveToCurrentControlPoint();
        }

		MapControl GetMapControlByLevelID(string levelID)
        {
            var mapControl = AllMapControls.Find(x => x.ID.Equals(levelID));
            return mapControl;
		}
        #endregion

    }
}
