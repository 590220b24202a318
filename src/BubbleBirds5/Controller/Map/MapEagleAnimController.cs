/*
 * Drives the eagle figure on the map. It clones a reference eagle under the map planet the first
 * time one is needed, picks an animation state from the profile and the navigation context, and
 * plays flying, landing, idle or portal-jump animations. Initialize should run first, since the
 * portal jump and the flight read the stored location view. While the eagle flies, a UI blocker
 * event and a show-queue key hold the UI; the landing callback releases both, runs the caller's
 * completion action once and starts idle. A Facebook connect event recomputes the state and
 * applies it again.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Map;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.Queue;
using System;
using System.Collections.Generic;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.Controller.Map
{
    public class MapEagleAnimController : MonoBehaviour
    {
        /// <summary>
        /// Template that CheckInstanceEagle clones; it is never animated itself.
        /// </summary>
        [SerializeField]
        private EagleAnimManager _refEagle;	//Referance eagle	

        [SerializeField]
        private GameObject _objAvatar;

        /// <summary>
        /// The clone that is actually animated, created on first need and reused afterwards.
        /// </summary>
        private EagleAnimManager _eagle;	//Spawn eagle

        /// <summary>
        /// Still none means no state has been chosen yet, so Initialize picks and applies one only
        /// on the first call that finds it none. A finished landing sets it to idle.
        /// </summary>
        private StateAnimEagle _curState;

        private LocationViewManager _locationView;

        private Action _onCompleteFlying;

        private LocationStaticData _locationData; //Static data for current location

        /// <summary>
        /// When true, the landing also hard-centres the map on the current level button. Initialize
        /// and TestFlying set it; PlayAnimFlying clears it.
        /// </summary>
        private bool _needCentredOnCurBtn;

        /// <summary>
        /// One event object reused for every centring report. CheckInstanceEagle fills it once with
        /// the eagle's camera point, fast centring and speed 3.
        /// </summary>
        private CentredMapOnPoint _eventCentredMap = new CentredMapOnPoint();


        public enum StateAnimEagle
        {
            none,
            flying,
            idle,
            jump
        }

        private void Start()
        {
            CheckInstanceEagle();
        }

        /// <summary>
        /// Initialize anim eagle controller
        /// </summary>
        /// <param name="locationData"></param>
        /// <param name="profile"></param>
        public void Initialize(
            LocationStaticData locationData,
            Profile profile,
            LocationViewManager locationView)
        {
            // A missing profile or view logs an error and returns before any field is stored.
            // locationData itself is not checked.
            if (profile == null)
            {
                Debug.LogError("Can`t play eagle anim! profile is null!");
                return;
            }

            if (locationView == null)
            {
                Debug.LogError("Can`t play eagle anim! locationView is null!");
                return;
            }

            _locationData = locationData;

            _locationView = locationView;

            CheckInstanceEagle();

            // Moves the eagle under the location view so the view's local flight points match the
            // eagle's local position.
            if (_eagle != null)
            {
                _eagle.transform.SetParent(locationView.transform);
                _eagle.gameObject.SetActive(true);
            }

            // Later calls only re-parent and show the eagle, leaving the current animation alone.
            if (_curState == StateAnimEagle.none)
            {

                _needCentredOnCurBtn = true;

                _curState = GetCurrentState(profile, locationData);

                ApplyState(_curState);
            }
        }

        ///<param name="duration">FrameDuration until the eagle fly to the portal.</param>	
        public void PlayAnimJumpToPortal(ref float duration)
        {
            _curState = StateAnimEagle.jump;

            CheckInstanceEagle();
            // Puts the eagle at the flight's end point before the jump. The eagle manager gets the
            // caller's duration by ref and can change it.
            _eagle.transform.localPosition = _locationView.PointEndFyingEagle.localPosition;
            _eagle.PlayAnimJumpToPortal(ref duration);
        }

        public void PlayAnimFlying(Action onComplete)
        {
            _onCompleteFlying = onComplete;

            // A flight started by a caller does not recentre on the level button after landing.
            _needCentredOnCurBtn = false;

            ApplyState(StateAnimEagle.flying);
        }


        #region Event Listeners

        void OnEnable()
        {
            GEvents.AddListener<ConnectToFacebook>(OnConnectToFB);
        }

        void OnDisable()
        {
            GEvents.RemoveListener<ConnectToFacebook>(OnConnectToFB);
        }

        private void OnConnectToFB(ConnectToFacebook data)
        {
            _curState = GetCurrentState(ProfileController.Instance.Current, _locationData);
            ApplyState(_curState);
        }
        #endregion


        /// <summary>
        /// Checked in order: tutorial key missing gives none; an EndGame or EndLocation context key
        /// gives jump; the new-location key gives flying. Otherwise, if this location holds the
        /// last played level, the result is idle, unless that level is the location's final one and
        /// has stars. Example: the location ends at level 30 and the last progress is level 30 with
        /// 2 stars, giving none; with 0 stars it gives idle. Any other location stays none. The
        /// tutorial check reads the current profile, not the parameter.
        /// </summary>
        private StateAnimEagle GetCurrentState(Profile profile, LocationStaticData locationData)
        {
            StateAnimEagle result = StateAnimEagle.none;

            var tutorialDone = ProfileController.Instance.Current.Tutorial.Contains("Tutorial_FirstLoading");
            if (!tutorialDone)
            {
                result = StateAnimEagle.none;
            }
            else if (CheckPlayAnimJump())
            {
                result = StateAnimEagle.jump;
            }
            else if (CheckPlayAnimNewLocation())
            {
                result = StateAnimEagle.flying;
            }
            else if (locationData.LocationID == GetLastLocation(profile).LocationID)
            {
                var locationDataLast = GetLastLocation(profile);
                var currentDataLast = profile.GetProgress().GetLastLevelProgress();
                if (locationDataLast.LevelIndexEnd == currentDataLast.LevelNumber && currentDataLast.Stars > 0)
                {
                    result = StateAnimEagle.none;
                }
                else
                {
                    result = StateAnimEagle.idle;
                }
            }

            return result;
        }

        private void ApplyState(StateAnimEagle state)
        {
            switch (state)
            {
                case StateAnimEagle.flying:
                    CheckInstanceEagle();
                    if (_eagle != null)
                    {
                        _eagle.gameObject.SetActive(true);
                        PlayAnimNewLocation();
                        // Removing the context key means a later state check will not start the
                        // flight again.
                        RemoveKeyAnimNewLocation();
                    }
                    break;
                // Jump shares idle here: the eagle rests at the end point. Only
                // PlayAnimJumpToPortal plays the jump itself.
                case StateAnimEagle.idle:
                case StateAnimEagle.jump:
                    CheckInstanceEagle();
                    if (_eagle != null)
                    {
                        _eagle.gameObject.SetActive(true);
                        StartAnimEagleIdle();
                    }
                    break;
                case StateAnimEagle.none:
                    // Hides an existing eagle but never creates one.
                    if (_eagle != null)
                    {
                        _eagle.gameObject.SetActive(false);
                    }
                    break;
            }
        }

        private LocationStaticData GetLastLocation(Profile profile)
        {
            var currentData = profile.GetProgress().GetLastLevelProgress();
            var locationData = LocationDataBase.Instance.GetLocationStaticDataByLevel(currentData.LevelNumber);
            return locationData;
        }

        private bool CheckPlayAnimNewLocation()
        {
            return NavigationManager.Instance.Context.Contains("NeenAnimNewLocation");
        }

        private bool CheckPlayAnimJump()
        {
            var result = NavigationManager.Instance.Context.Contains("EndGame") ||
                                 NavigationManager.Instance.Context.Contains("EndLocation");
            return result;
        }

        private void RemoveKeyAnimNewLocation()
        {
            NavigationManager.Instance.Context.Remove("NeenAnimNewLocation");
        }

        private void CheckInstanceEagle()
        {
            if (_eagle == null)
            {

                // The clone first goes under the map planet; Initialize may later move it under
                // the location view.
                var objAnim = Instantiate(_refEagle.gameObject, MapViewController.Instance.MapView.ParentMapPlanet);

                // Parked far off-screen until a state places it.
                objAnim.transform.localPosition = new Vector3(-10000, -10000, 0);

                _eagle = objAnim.GetComponent<EagleAnimManager>();

                _eagle.OnInit();

                _eventCentredMap.Point = _eagle.CentredCameraPoint;
                _eventCentredMap.FastCentred = true;
                _eventCentredMap.Speed = 3f;

                // Kept inactive until ApplyState or Initialize shows it.
                objAnim.SetActive(false);
            }
        }

        private void PlayAnimNewLocation()
        {
            // The avatar is hidden for the flight and shown again in the landing callback.
            NGUITools.SetActive(_objAvatar, false);

            //Add key queue for lock UI
            ShowQueueController.Instance.RegisterItem("keyAnimEagle", null, 0);

            // The sender id is the type name; the landing callback clears the blocker with the
            // same id.
            var blockerUi = new BlockerUIActive {idSender = GetType().ToString(), active = true};
            GEvents.Report(blockerUi);

            // OnChangeEaglePosition is passed as the position-change callback and StartLandingAnim
            // as the completion callback.
            _eagle.MoveEagle(
                _locationView.PointStartFlyingEagle,
                _locationView.PointEndFyingEagle,
                OnChangeEaglePosition,
                StartLandingAnim);
        }

        private void OnChangeEaglePosition()
        {
            GEvents.Report(_eventCentredMap);
        }

        private void StartLandingAnim()
        {
            // One last centring report at the landing spot before the landing animation.
            OnChangeEaglePosition();

            _eagle.PlayAnimationLanding(() =>
            {
                // This state is set only when the landing completes, so a later Initialize will
                // not pick a new state.
                _curState = StateAnimEagle.idle;

                var blockerUi = new BlockerUIActive {idSender = GetType().ToString(), active = false};
                GEvents.Report(blockerUi);

                ShowQueueController.Instance.CompletedItem("keyAnimEagle");

                // Clearing the action after the call makes it run at most once per flight.
                if (_onCompleteFlying != null)
                {
                    _onCompleteFlying();
                    _onCompleteFlying = null;
                }


                NGUITools.SetActive(_objAvatar, true);

                StartAnimEagleIdle();

                if (_needCentredOnCurBtn)
                {
                    //Hard centred map on current level btn
                    MapViewController.Instance.MapView.MapProgressView.CentredOnCurrentLevel(null);
                }
            });
        }

        private void StartAnimEagleIdle()
        {
            // Without a location view, the eagle is neither placed nor animated.
            if (_locationView != null)
            {
                _eagle.transform.localPosition = _locationView.PointEndFyingEagle.localPosition;
                _eagle.PlayAnimationIdle();
            }
        }

        #region UnityContext

        /// <summary>
        /// Editor context-menu hooks that force each state without profile checks.
        /// </summary>
        [ContextMenu("TestFlying")]
        private void TestFlying()
        {
            _needCentredOnCurBtn = true;
            ApplyState(StateAnimEagle.flying);
        }

        [ContextMenu("TestIdle")]
        private void TestIdle()
        {
            ApplyState(StateAnimEagle.idle);
        }

        [ContextMenu("TestJumpToPortal")]
        private void TestJumpToPortal()
        {
            // A local is needed because PlayAnimJumpToPortal takes its duration by ref.
            var duration = 0f;
            PlayAnimJumpToPortal(ref duration);
        }

        #endregion
    }

}
