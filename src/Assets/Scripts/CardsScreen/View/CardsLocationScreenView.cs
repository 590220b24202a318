/*
 * Shows the details of the location picked on the cards screen: its localized name, its level
 * range, a star counter with a progress bar, and either a Play button or a locked button.
 * SetLocationData writes the texts and starts a coroutine that animates the stars and the bar from
 * their last values over half a second. Buttons are hidden while the scroll view is dragged or
 * when an unselected card is clicked. When scrolling stops they reappear according to whether the
 * location is Closed, unless the model did not change in the last SetLocationData call. Play and
 * close clicks are raised as events, and Play carries the current model.
 */
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.Model;
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using CalveVel.View.Popups;

namespace Assets.Scripts.CardsScreen.View
{
    public class CardsLocationScreenView : MonoBehaviour
    {
        /// <summary>
        /// Holds the same value as LocationStaticData.MAX_STARS_COUNT_ON_LOCATION. Both the label
        /// and the bar use this local copy.
        /// </summary>
        private const int STARS_MAX = 60;
        private const string LOCATION_PROGRESS_FORMAT = "{0}/{1}";
        /// <summary>
        /// Filled as the localized levels word, then the first level, then the last level, giving
        /// for example "Levels 21 - 40".
        /// </summary>
        private const string LOCATION_LEVELS_FORMAT = "{0} {1} - {2}";
        private const string LEVEL_TEXT_KEY = "CommonView/Profile/levels";
        /// <summary>
        /// Length in seconds of the star count and bar animation.
        /// </summary>
        private const float COUNT_TO_DURATION = 0.5f;

        [SerializeField]
        private UIButton _closeButton;
        [SerializeField]
        private UIButton _playButton;
        [SerializeField]
        private GameObject _lockedButton;

        [SerializeField]
        private UILabel _locationName;
        [SerializeField]
        private UILabel _levelsNumber;

        [SerializeField]
        private UIProgressBar _locationProgressBar;
        [SerializeField]
        private UILabel _locationProgressLabel;

        [SerializeField]
        private UIScrollView _uiScrollView;

        [SerializeField]
        private LocationManager _locationManager;

        public event Action<ILocationModel> OnPlayButtonClickEvent;
        public event Action OnCloseButtonClickEvent;

        private ILocationModel _locationModel;
        /// <summary>
        /// Holds the model from the call before last. OnStoppedMoving compares it with
        /// _locationModel to skip button updates.
        /// </summary>
        private ILocationModel _previousLocationModel;

        /// <summary>
        /// The last star count written to the label. It is updated every animation frame and
        /// becomes the start of the next animation.
        /// </summary>
        private int _previousStarsCount;
        private float _previousProgressValue;

        public void SetLocationData(ILocationModel locationModel)
        {
            _previousLocationModel = _locationModel;
            _locationModel = locationModel;

            SetLocationName(locationModel.StaticData.KeyName);
            SetLocationLevelsNumber(locationModel.StaticData.LevelIndexStart, locationModel.StaticData.LevelIndexEnd);

            // Stops any running count so that two coroutines never write the label at once. If the
            // previous count was interrupted, the new one starts from the value it last showed.
            StopAllCoroutines();
            StartCoroutine(AnimatedCountTo(_previousStarsCount, locationModel.TotalStarsOnLocation));
        }

        // Use this for initialization
        void Start()
        {
            _playButton.onClick.Add(new EventDelegate(OnPlayButtonClickHandler));

            Subscribe();
        }

        private void UpdateLocationView(bool locationLocked)
        {
            if (locationLocked)
            {
                SetLocationLocked();
            }
            else
            {
                SetLocationPlayable();
            }
        }

        private void Subscribe()
        {
            _uiScrollView.onDragStarted += OnDragStarted;
            _uiScrollView.onStoppedMoving += OnStoppedMoving;
            _locationManager.OnCardLocationClickEvent += OnCardLocationClickHandler;
            _closeButton.onClick.Add(new EventDelegate(CloseButtonClickHandler));
        }
        

        private void OnCardLocationClickHandler(CardLocationView cardLocationView)
        {
            // Clicking a card that is not yet selected hides the buttons, the same as a drag.
            // Clicking the selected card leaves them.
            if (cardLocationView.State == CardLocationView.CardLocationState.None)
            {
                HideButtons();
            }
        }

        private void OnStoppedMoving()
        {
            // An unchanged model reference returns without touching the buttons. Before any
            // SetLocationData call both fields are null, so this also avoids reading a null model.
            if (_previousLocationModel == _locationModel)
            {
                return;
            }

            bool locationLocked = _locationModel.CurrentState == LocationState.Closed;
            UpdateLocationView(locationLocked);
        }

        private void OnDragStarted()
        {
            HideButtons();
        }

        private void Unsubscribe()
        {
            if (_uiScrollView != null)
            {
                _uiScrollView.onDragStarted -= OnDragStarted;
            }

            if (_locationManager != null)
            {
                _locationManager.OnCardLocationClickEvent -= OnCardLocationClickHandler;
            }

            _closeButton.onClick.Clear();
        }

        private void OnDestroy()
        {
            _playButton.onClick.Clear();
            Unsubscribe();
        }

        private void SetLocationPlayable()
        {
            SetPlayButtonVisability(true);
            SetLockedButtonVisability(false);
        }

        private void SetLocationLocked()
        {
            SetPlayButtonVisability(false);
            SetLockedButtonVisability(true);
        }

        private void SetPlayButtonVisability(bool visible)
        {
            _playButton.gameObject.SetActive(visible);
        }

        private void SetLockedButtonVisability(bool visible)
        {
            _lockedButton.SetActive(visible);
        }

        private void SetLocationName(string locationNameKey)
        {
            string locationName = ScriptLocalization.Get(locationNameKey);
            _locationName.text = locationName;
        }

        private void SetLocationProgressText(int totalStarsOnLocation)
        {
            string progressText = string.Format(LOCATION_PROGRESS_FORMAT, totalStarsOnLocation, STARS_MAX);
            _locationProgressLabel.text = progressText;
            _previousStarsCount = totalStarsOnLocation;
        }

        private void SetLocationProgressBar(float progress01)
        {
            _locationProgressBar.value = progress01;
        }

        private float GetProgress01(int totalStarsOnLocation)
        {
            // For example, 45 stars gives 45 / 60 = 0.75. The float casts prevent integer division
            // from truncating this to 0.
            float progress01 = (float)totalStarsOnLocation / (float)STARS_MAX;

            return progress01;
        }

        private void SetLocationLevelsNumber(int levelStart, int levelEnd)
        {
            string levelsText = ScriptLocalization.Get(LEVEL_TEXT_KEY);
            string levelsNumber = string.Format(LOCATION_LEVELS_FORMAT, levelsText, levelStart, levelEnd);
            _levelsNumber.text = levelsNumber;
        }

        private void OnPlayButtonClickHandler()
        {
            if (OnPlayButtonClickEvent != null)
            {
                OnPlayButtonClickEvent(_locationModel);
            }
        }


        private IEnumerator AnimatedCountTo(int startCount, int endCount)
        {
            float timer = 0.0f;
            // The bar animates from its actual current value, which may be partway through an
            // earlier animation.
            _previousProgressValue = _locationProgressBar.value;

            float targetProgress = GetProgress01(endCount);

            while (timer < COUNT_TO_DURATION)
            {
                float timerProgress01 = timer / COUNT_TO_DURATION;

                // The cast truncates. Animating from 0 to 45 at t = 0.5 gives a Lerp result of
                // 22.5, which is shown as 22.
                int count = (int)Mathf.Lerp(startCount, endCount, timerProgress01);

                float starProgress01 = Mathf.Lerp(_previousProgressValue, targetProgress, timerProgress01);
                SetLocationProgressBar(starProgress01);

                SetLocationProgressText(count);

                // The timer advances by real frame durations, so the loop ends after however many
                // frames add up to 0.5 seconds.
                timer += Time.deltaTime;

                yield return null;
            }

            // The loop exits before the fraction reaches 1 and the truncated count can fall short,
            // so the exact final values are written here.
            int finalCount = endCount;
            SetLocationProgressText(finalCount);

            SetLocationProgressBar(targetProgress);
        }

        private void HideButtons()
        {
            SetPlayButtonVisability(false);
            SetLockedButtonVisability(false);
        }

        private void CloseButtonClickHandler()
        {
            if (OnCloseButtonClickEvent != null)
            {
                OnCloseButtonClickEvent();
            }
        }
    }
}
