/*
 * Drives a one-off intro sequence on the map: an eagle flight, a window where the boy and the dog
 * speak localized lines, a UI block, and centring the map on the current level. StartTutorial runs
 * on Start and again on each ConnectToFacebook event received while the component is enabled. When
 * its checks pass, it builds the step list and queues OnStartTutorial in ShowQueueController at
 * priority 18. From then on NextStep walks the steps in order, triggered by the eagle animation's
 * callback, by a delayed coroutine or by a tap on the view's skip area. After the last step the UI
 * block is lifted, the tutorial name is stored in the profile and the queue item is completed.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Map;
using BubbleBirds5.Queue;
using BubbleBirds5.Settings;

using Assets.Scripts.CardsScreen.DataBase;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.View.Map
{
    /// <summary>
    /// Представляет последовательный пошаговый туториал выполняющийся при старте игры для новичков.
    /// </summary>
    public class FirstLoadingTutorial : MonoBehaviour
    {
        [SerializeField]
        MapViewController _mapController;

        FirstLoadingTutorialView _tutorialView;

        /// <summary>
        /// Step whose actions ran last. Null means the sequence has not begun, and NextStep sets it
        /// back to null after the final step.
        /// </summary>
        TutorStep _curStep = null;

        /// <summary>
        /// Seconds the boy and dog lines stay on screen before the sequence moves on by itself.
        /// </summary>
        [SerializeField]
        float _timerAutoSkip = 2f;

        const string KEY_LOC_BOY = "Tutorial/FirstCutScene/BoyMsg";
        const string KEY_LOC_DOG = "Tutorial/FirstCutScene/DogMsg";
        const string TUTORIAL_NAME = "Tutorial_FirstLoading";
        const string FIRST_LOADING_TUTORIAL_QUEUE = "keyQueueTutorialFirstLoading";
        const int FIRST_LOADING_TUTORIAL_PRIORITY = 18;

        List<TutorStep> _steps = new List<TutorStep>();
        /// <summary>
        /// Last id handed out by GetNextId. InitTutorial resets it to -1, so the six steps get ids
        /// 0 to 5.
        /// </summary>
        private int _lastIdStep = -1;

        /// <summary>
        /// Закончен ли туториал полностью
        /// </summary>
        private bool IsCompleteTutorial
        {
            // True when the profile's tutorial list holds this name or the build settings disable
            // tutorials. The setter writes only on true, so assigning false changes nothing.
            get { return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains(TUTORIAL_NAME) || BuildDataSettings.GetTutorialDisableFlag(); }
            set
            {
                if (value == true)
                {
                    PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip(TUTORIAL_NAME);
                }
            }
        }

        void Start()
        {
            StartTutorial();
        }

        void OnEnable()
        {
            GEvents.AddListener<ConnectToFacebook>(OnConnectFB);
        }

        void OnDisable()
        {
            GEvents.RemoveListener<ConnectToFacebook>(OnConnectFB);
        }

        private void InitTutorial()
        {
            _lastIdStep = -1;
            _steps.Clear();

            // Step 0 advances only when the eagle flight animation calls NextStep back; it has no
            // timer.
            _steps.Add(new TutorStep
            {
                idStep = GetNextId(),
                doActionStep = new List<Action>
                {
                    () =>
                    {
                        _mapController.MapEagleAnim.PlayAnimFlying(NextStep);
                    },
                },
            });

            // Step 1 opens the window and moves on after 0.2 seconds unless a tap comes first.
            _steps.Add(new TutorStep
            {
                idStep = GetNextId(),
                doActionStep = new List<Action>
                {
                    _tutorialView.ShowWindow,
                    () =>
                    {
                        AutoSkipStep(0.2f);
                    },
                }
            });

            _steps.Add(new TutorStep
            {
                idStep = GetNextId(),
                doActionStep = new List<Action>
                {
                    _tutorialView.ShowBoy,
                    () =>
                    {
                        _tutorialView.SetTextForBoy(KEY_LOC_BOY);
                        AutoSkipStep(_timerAutoSkip);
                    }
                }
            });

            _steps.Add(new TutorStep
            {
                idStep = GetNextId(),
                doActionStep = new List<Action>
                {
                    _tutorialView.ShowDog,
                    () =>
                    {
                        // Step 3 shows the dog's line and plays the boy's deselect clip through
                        // SelectBoy(false).
                        _tutorialView.SetTextForDog(KEY_LOC_DOG);
                        AutoSkipStep(_timerAutoSkip);
                        _tutorialView.SelectBoy(false);

                    }
                }
            });

            _steps.Add(new TutorStep
            {
                idStep = GetNextId(),
                doActionStep = new List<Action>
                {
                    _tutorialView.HideWindow,
                    () =>
                    {
                        // Reports a UI blocker event with active true; OnEndAllStep reports it
                        // again with false when the sequence ends.
                        BlockerUIActive blockEvent = new BlockerUIActive();
                        blockEvent.active = true;
                        GEvents.Report(blockEvent);

                        AutoSkipStep(0.5f);
                    }
                }
            });

            _steps.Add(new TutorStep
            {
                idStep = GetNextId(),
                doActionStep = new List<Action>
                {
                    () =>
                    {
                        // Last step: it centres the map on the current level, and 1.5 seconds
                        // later NextStep finds no further step and ends the sequence.
                        CentredOnCurrentLevel(null);
                        AutoSkipStep(1.5f);
                    }
                }
            });
        }

        private void OnConnectFB(ConnectToFacebook e)
        {
            StartTutorial();
        }

        private void StartTutorial(bool force = false)
        {
            // On a first launch nothing is queued; a later call, such as the Facebook event, can
            // still start it.
            if (GameplaySettings.Common.FirstLaunch)
            {
                return;
            }

            // force, used by the context menu test, skips the completion and location checks but
            // not the view lookup.
            if (force || !IsCompleteTutorial)
            {
                bool isCan = true;
                _tutorialView = Singleton<UIController>.Instance.Get<FirstLoadingTutorialView>();

                if (!force)
                {
                    var progress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();
                    if (isCan)
                    {
                        isCan = IsCanShowOnCurrentLocation();
                    }
                }

                // Without the view the tutorial is never queued, even when forced.
                if (_tutorialView == null)
                {
                    isCan = false;
                }
                else
                {
                    _tutorialView.InitView();
                }

                if (isCan)
                {
                    // Taps on the view's skip area call NextStep, so a tap and the pending timer
                    // both go through the same advance.
                    _tutorialView.SetSkipCallback(NextStep);
                    InitTutorial();
                    PermanentSingleton<ShowQueueController>.Instance.RegisterItem(FIRST_LOADING_TUTORIAL_QUEUE, OnStartTutorial, FIRST_LOADING_TUTORIAL_PRIORITY);
                }
            }
        }

        private bool IsCanShowOnCurrentLocation()
        {
            var profile = PermanentSingleton<ProfileController>.Instance.Current;
            var progress = profile.GetProgress().GetLastLevelProgress();
            var levelStaticData = LocationDataBase.Instance.GetLocationStaticDataByLevel(progress.LevelNumber);

            // The tutorial is shown only when the map displays the location that holds the last
            // progress level.
            if (_mapController.CurrentLocation.LocationID != levelStaticData.LocationID)
            {
                return false;
            }
            // If that location's levels end at 20 and the last progress is level 20 with 1 star,
            // this returns false; with 0 stars it returns true.
            if (levelStaticData.LevelIndexEnd == progress.LevelNumber && progress.Stars > 0)
            {
                return false;
            }
            return true;
        }

        private void OnStartTutorial(object data)
        {
            NextStep();
        }

        private void OnCompleteTutorial()
        {
            IsCompleteTutorial = true;
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem(FIRST_LOADING_TUTORIAL_QUEUE);
        }

        #region Steps
        private void NextStep()
        {
            // Cancels any pending auto-skip first, so a tap during a timed step advances once and
            // the old timer cannot advance again.
            StopAutoSkip();
            if (_curStep == null)
            {
                _curStep = _steps[0];
            }
            else
            {
                // Finds the current step by id; ids are unique because GetNextId raises them by
                // one each time.
                int templIndex = _steps.FindIndex(x => x.idStep == _curStep.idStep);

                templIndex++;
                // Past the last index the step becomes null, which ends the sequence instead of
                // running anything.
                if (templIndex < _steps.Count)
                    _curStep = _steps[templIndex];
                else
                    _curStep = null;
            }

            if (_curStep != null)
            {
                // Actions run in list order within one call. An action that calls AutoSkipStep
                // only schedules the next step and does not run it now.
                foreach (var item in _curStep.doActionStep)
                {
                    item();
                }
            }
            else
            {
                OnEndAllStep();
            }
        }


        /// <summary>
        /// Lifts the UI block set in step 4, then saves completion and frees the queue item through
        /// OnCompleteTutorial.
        /// </summary>
        private void OnEndAllStep()
        {
            StopAutoSkip();
            {
                BlockerUIActive blockEvent = new BlockerUIActive();
                blockEvent.active = false;
                GEvents.Report(blockEvent);
            }

            OnCompleteTutorial();
        }

        private void AutoSkipStep(float timer)
        {
            StopAutoSkip();
            DoAfterDelay(NextStep, timer);
        }

        private void StopAutoSkip()
        {
            // Stops every coroutine on this component; the only ones here come from DoAfterDelay,
            // so this cancels the pending auto-skip.
            StopAllCoroutines();
        }

        private int GetNextId()
        {
            _lastIdStep++;
            return _lastIdStep;
        }

        /// <summary>
        /// One step of the sequence: its id locates it in _steps, and all its actions run when
        /// NextStep reaches it.
        /// </summary>
        public class TutorStep
        {
            public int idStep;

            public List<Action> doActionStep = new List<Action>();
        }

        #endregion

        private void DoAfterDelay(Action action, float delay)
        {
            StartCoroutine(DoAfterDelayCoroutine(action, delay));
        }

        private IEnumerator DoAfterDelayCoroutine(Action action, float delay)
        {
            // Waits in scaled game time, so the auto-skip delays stretch if Time.timeScale
            // changes.
            yield return new WaitForSeconds(delay);
            if (action != null)
            {
                action();
            }
        }

        private void CentredOnCurrentLevel(Action onComplete)
        {
            _mapController.MapView.MapProgressView.CentredOnCurrentLevel(onComplete, 1.5f);
        }

        #region TestSection
        /// <summary>
        /// Editor context menu entry that restarts the tutorial with force set.
        /// </summary>
        [ContextMenu("Test")]
        private void TestTutorial()
        {
            StartTutorial(true);
        }
        #endregion
    }
}
