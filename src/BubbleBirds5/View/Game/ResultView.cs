/*
 * Drives the end-of-level result popup. Show records the round's outcome and fills the level name
 * and best-score labels. It switches between the win and lose panels, picks a share state from the
 * leaderboard and plays that state's sound. On a win it then starts a three-second tween that
 * counts the score up and opens stars at fixed fractions of the count. Button clicks are forwarded
 * as events for a controller to handle, while the share button builds a message from the share
 * state, checks the network and reports it as a global event. Subclasses adjust it through
 * InitSpecificSettings, UpdateState, ShowAnims and GetLevelName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using BubbleBirds5.Controller;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Leaderboard;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.View.PlayerLeaderboard;
using Controller;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.HighScores;
using CalveVel.Profile.Progress;
using CalveVel.Users;
using CalveVel.View.Popups;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
    /// <summary>
    /// Result popup shown at level end; Show(level, ...) must run before the base popup's show
    /// callbacks, since ResultViewSimple.BeforeShow reads _level.ID.
    /// </summary>
    public class ResultView : PopupAnimated
    {
        [SerializeField] private UILabel _levelNameLabel;
        [SerializeField] private UIButton _closeButton;
        [SerializeField] private UIButton _continueButton;
        [SerializeField] private UIButton _retryButton;
        [SerializeField] private UIButton _shareFBButton;
        [SerializeField] private UIButton _connectFBButton;
        [SerializeField] private UIGrid _buttonsTable;

        [SerializeField] private UIWidget _winPanel;
        [SerializeField] private StarComponent[] _starsComponents;
        [SerializeField] private UILabel _scoreLabel;
        [SerializeField] protected UILabel _bestLabel;

        [SerializeField] private UIWidget _losePanel;
        [SerializeField] private LoseHeartManager _loseHeartManager;

        private bool _success;

        private int _scores;
        private int _stars;

        /// <summary>
        /// Maps each 1-based star number to whether it has already been opened during the current
        /// count-up. OnValueUpdated keeps reporting values past a star's threshold, so without this
        /// flag the same star would open again on every step.
        /// </summary>
        private Dictionary<int, bool> _starsDict;

        /// <summary>
        /// Raised only after a win, because ContinueButtonOnClick checks _success.
        /// </summary>
        public event Action ContinueButtonClicked;
        public event Action RetryButtonClicked;
        public event Action AdsButtonClicked;

        public event Action CloseButtonClicked;

        public event Action AfterShowAction;
        public event Action AfterHideAction;

        public event Action StarsAnimationCompleted;

        public event Action ConnectFBButtonClicked;

        /// <summary>
        /// Chooses both the win sound and the share message. It is kept between Show calls, but a
        /// win never keeps the lose state.
        /// </summary>
        private StateWinView _curStateShare = StateWinView.none;

        /// <summary>
        /// Leaderboard user the player has just passed. Only CheckCurrentStateShare sets it, and
        /// the BeatPlayer share text uses it.
        /// </summary>
        private User _losePlayer = null;

        private int _currentLevelNumber;

        protected Level _level;

        private int _currentStars;

        [Header("Shake settings")]
        [SerializeField]
        private float _shakeDuration = 0.8f;

        [SerializeField]
        private float _shakeStreingth = 20f;
        [SerializeField]
        private int _shakeVibration = 20;
        [SerializeField]
        private float _shakeRnd = 110f;
        [SerializeField]
        private bool _shakeFade = true;

        public enum StateWinView
        {
            none,
            lose,
            BeatPlayer,
            NewScore,
            WinAfterLose
        }

        private void Awake()
        {
            UIEventListener.Get(_closeButton.gameObject).onClick = CloseButtonOnClick;
            UIEventListener.Get(_continueButton.gameObject).onClick = ContinueButtonOnClick;
            UIEventListener.Get(_retryButton.gameObject).onClick = RetryButtonOnClick;

            if (_connectFBButton != null)
            {
                UIEventListener.Get(_connectFBButton.gameObject).onClick = ConnectFBButtonOnClick;
            }
            if (_shareFBButton != null)
            {
                UIEventListener.Get(_shareFBButton.gameObject).onClick = ShareFBButtonOnClick;
            }

            // Keys run from 1 to the number of star components. OnValueUpdated reads keys 1, 2 and
            // 3, so at least three components are needed.
            _starsDict = new Dictionary<int, bool>();
            for (int i = 0; i < _starsComponents.Length; i++)
            {
                _starsDict.Add(i + 1, false);
            }
            // Subclass hook, called after the base buttons and star flags are set up.
            InitSpecificSettings();
        }

        /// <summary>
        /// The win UI (win panel and its continue button) is shown only after a successful round.
        /// </summary>
        protected bool IsShowWinUI
        {
            get { return _success; }
        }

        /// <summary>
        /// Hooks for the mode-specific result views: extra buttons wired at Awake, their state
        /// refreshed on each Show, and the lose animations played after it.
        /// </summary>
        protected virtual void InitSpecificSettings()
        {
        }

        protected virtual void UpdateState()
        {
        }

        /// <summary>
        /// Show calls this only after a loss and only when a LoseHeartManager is assigned. Hearts
        /// animate only for a loaded profile without unlimited lives, starting from the current
        /// energy.
        /// </summary>
        protected virtual void ShowAnims()
        {
            if (ProfileController.Instance.Current != null)
            {
                if (!EnergyController.Instance.IsUnlimLives)
                {
                    ShowHeartLosing(EnergyController.Instance.Energy);
                }
            }
        }

        /// <summary>
        /// Subclasses can build the name from the level number; the base returns the level's own
        /// name.
        /// </summary>
        protected virtual string GetLevelName(Level level, int levelNumber)
        {
            return level.NameLevel;
        }

        protected void ShowHeartLosing(int energy)
        {
            _loseHeartManager.LoseHeart(energy);
        }

        private void OnDestroy()
        {
        }

        private void UpdateStateConnect(bool needActiveConnect)
        {
            CheckActiveBtnConnect();
        }

        public void ConnectFBButtonOnClick(GameObject go)
        {
            if (ConnectFBButtonClicked != null)
            {
                ConnectFBButtonClicked();
            }
        }

        /// <summary>
        /// Facebook users get the share button, except after a loss, and never the connect button.
        /// Other users get connect only after a win and never share. The grid is laid out at once
        /// and flagged to lay out again, so hidden buttons leave no gaps.
        /// </summary>
        protected void CheckActiveBtnConnect()
        {
            if (ProfileController.Instance.Current.User.Type == UserType.Facebook)
            {
                if (_curStateShare != StateWinView.lose)
                {
                    NGUITools.SetActive(_shareFBButton.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(_shareFBButton.gameObject, false);
                }
                NGUITools.SetActive(_connectFBButton.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(_connectFBButton.gameObject, _success);
                NGUITools.SetActive(_shareFBButton.gameObject, false);
            }
            _buttonsTable.Reposition();
            _buttonsTable.repositionNow = true;
        }

        /// <summary>
        /// Builds the short and full texts for the current share state; the lose state matches no
        /// case and leaves both texts empty. The state's name serves as the picture id. Nothing is
        /// sent from here: OnCheckInternetCompleted decides once the network check returns.
        /// </summary>
        private void ShareFBButtonOnClick(GameObject go)
        {
            string textMsg = string.Empty;
            string testMsgFull = string.Empty;
            switch (_curStateShare)
            {
                case StateWinView.BeatPlayer:
                    // Relies on _losePlayer, which CheckCurrentStateShare sets whenever it chooses
                    // BeatPlayer.
                    textMsg = string.Format(GameplaySettings.Share.BeatFriendShortFb, GameplaySettings.Share.CheckName(_losePlayer.Info.ShortName));
                    testMsgFull = string.Format(GameplaySettings.Share.BeatFriendFull, GameplaySettings.Share.CheckName(_losePlayer.Info.ShortName));
                    break;
                case StateWinView.NewScore:
                    textMsg = string.Format(GameplaySettings.Share.NewScoreShortFb);
                    testMsgFull = string.Format(GameplaySettings.Share.NewScoreFull);
                    break;
                case StateWinView.WinAfterLose:
                    textMsg = string.Format(GameplaySettings.Share.WinAfterLoseShortFb, _currentLevelNumber);
                    testMsgFull = string.Format(GameplaySettings.Share.WinAfterLoseFull, _currentLevelNumber);

                    break;

                case StateWinView.none:
                    textMsg = string.Format(GameplaySettings.Share.NormalWinShortFb, _currentLevelNumber);
                    testMsgFull = string.Format(GameplaySettings.Share.NormalWinFull, _currentLevelNumber);
                    break;
            }

            Share shareEvents = new Share
            {
                IdPicture = _curStateShare.ToString(),
                Title = textMsg,
                Description = testMsgFull,
                onShare = OnShareComplete
            };
            XSFNetworkManager.Instance.CheckNetworkState(OnCheckInternetCompleted, shareEvents);
        }

        /// <summary>
        /// dataObj is expected to be the Share object handed to CheckNetworkState in
        /// ShareFBButtonOnClick.
        /// </summary>
        private void OnCheckInternetCompleted(bool isNetworkAwailable, object dataObj)
        {
            Share shareEvents = dataObj as Share;
            if (isNetworkAwailable)
            {
                GEvents.Report(shareEvents);
            }
            else
            {
                MessageBox.Show(GameplaySettings.Messages.PleaseConnectToInternet, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error,
                    MessageBox.MessageBoxButtons.Ok, null, null, MessageBox.ErrorPopupType.NoInternet);
                // Reports the failed share through the same callback, so the layout refresh in
                // OnShareComplete still runs.
                if (shareEvents.onShare != null)
                {
                    shareEvents.onShare(false, string.Empty);
                }
            }
        }

        /// <summary>
        /// Runs when sharing ends, whether or not it succeeded. Analytics is logged only for a
        /// success, and only when the analytics singleton exists.
        /// </summary>
        private void OnShareComplete(bool success, string key)
        {
            if (success && PermanentSingleton<AnalyticsController>.Exist)
            {
                PermanentSingleton<AnalyticsController>.Instance.LogFacebookSharing("level_end");
            }

            // Equals(null) also catches a destroyed Unity object, because the view can be gone by
            // the time the share result arrives.
            if (_buttonsTable != null && !_buttonsTable.gameObject.Equals(null))
            {
                _buttonsTable.Reposition();
                _buttonsTable.repositionNow = true;
            }

            if (_winPanel != null && !_winPanel.gameObject.Equals(null))
            {
                // Flipping the panel twice leaves it as it was, after passing once through the
                // opposite active state.
                NGUITools.SetActive(_winPanel.gameObject, !_winPanel.gameObject.activeSelf);
                NGUITools.SetActive(_winPanel.gameObject, !_winPanel.gameObject.activeSelf);
            }
        }

        protected void AdsButtonOnClick(GameObject go)
        {
            if (AdsButtonClicked != null)
            {
                AdsButtonClicked();
            }
        }

        private void CloseButtonOnClick(GameObject go)
        {
            if (CloseButtonClicked != null)
            {
                CloseButtonClicked();
            }
        }

        protected void RetryButtonOnClick(GameObject go)
        {
            if (RetryButtonClicked != null)
            {
                RetryButtonClicked();
            }
        }

        protected void ContinueButtonOnClick(GameObject go)
        {
            // A click on Continue is ignored after a loss.
            if (ContinueButtonClicked != null && _success)
            {
                ContinueButtonClicked();
            }
        }

        /// <summary>
        /// Sets the round state, chooses the share state and its sound, starts the count-up on a
        /// win and calls the base Show. The lose animation runs only after that base Show.
        /// </summary>
        public void Show(Level level, bool success, int scores, int stars,bool hard = false)
        {
            PermanentSingleton<ADController>.Instance.HideBanner();
            _success = success;
            _scores = scores;
            _stars = stars;
            _currentLevelNumber = level.LevelNumber;
            _level = level;

            // The best score is the progress captured when the level started; with no such
            // progress the label reads 0. For example, 12345 points are shown as "12 345".
            ILevelProgress currentLevelProgres = DataUserLeaderboard.Instance.ProgressOnStartLevel;

            
            if (currentLevelProgres != null)
            {
                _bestLabel.text = currentLevelProgres.Points.ToString("### ###");
            }
            else
            {
                _bestLabel.text = "0";
            }

            _levelNameLabel.text = GetLevelName(level, level.LevelNumber);

            NGUITools.SetActive(_winPanel.cachedGameObject, success);
            NGUITools.SetActive(_losePanel.cachedGameObject, !success);
            NGUITools.SetActive(_continueButton.gameObject, success);
            // The object has to be active before StartCoroutine below, because Unity cannot start
            // a coroutine on an inactive object.
            NGUITools.SetActive(gameObject, true);
            // Subclass hook that runs after _success and the panels are set, and before the share
            // state is chosen.
            UpdateState();

            if (success)
            {
                // Must run before PLayStateSound, which plays the sound for the state set here.
                // A lose state left from an earlier loss does not carry over to this win.
                if (_curStateShare == StateWinView.lose)
                {
                    _curStateShare = StateWinView.none;
                }
                // A lose state left over from an earlier round was just cleared above. If the
                // leaderboard has nothing for this round, the state therefore stays none.
                CheckCurrentStateShare(scores);
                PLayStateSound(_curStateShare);
            }
            else
            {
                _curStateShare = StateWinView.lose;
                BubbleBirds5.Controller.AudioManager.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.LevelLose, 1f);
            }

            _buttonsTable.Reposition();
            if (success)
            {
                StartCoroutine(StartShowResult());
            }

            Show();
            
            // Heart loss starts only after the popup's show has begun.
            if (!success && _loseHeartManager != null)
            {
                ShowAnims();
            }
        }

        public override void BeforeShow()
        {
            PermanentSingleton<ADController>.Instance.TriggerShowCallback();
            NGUITools.SetActive(gameObject, true);
            CheckActiveBtnConnect();
        }

        /// <summary>
        /// Returns the view to its pre-show state: stars hidden, star flags and earned stars
        /// cleared, panels and object off. Killing the tweens targeted at gameObject stops a
        /// count-up that is still running.
        /// </summary>
        public void ResetResultView()
        {
            for (int i = 0, n = _starsComponents.Length; i < n; i++)
            {
                _starsComponents[i].HideStar();
            }

            _starsDict = new Dictionary<int, bool>();
            for (int i = 0; i < _starsComponents.Length; i++)
            {
                _starsDict.Add(i + 1, false);
            }

            _stars = 0;

            NGUITools.SetActive(_winPanel.cachedGameObject, false);
            NGUITools.SetActive(_losePanel.cachedGameObject, false);
            NGUITools.SetActive(gameObject, false);
            DOTween.Kill(gameObject);
        }

        /// <summary>
        /// Starts at the end of the next frame, clears the star flags for this run and starts the
        /// looping count sound, whose id StopLoopedSound needs later. The tween drives a value from
        /// 0 to 1 over 3 seconds linearly into OnValueUpdated. Its target is gameObject, so
        /// ResetResultView can kill it.
        /// </summary>
        private IEnumerator StartShowResult()
        {
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < _starsComponents.Length; i++)
            {
                _starsDict[i + 1] = false;
            }
            _audioPlayerId = BubbleBirds5.Controller.AudioManager.Instance.PlayEffectInLoop(BubbleBirds5.Controller.AudioManager.ClipType.PointsCounting);   

            DOTween.To(() => 0f, OnValueUpdated, 1, 3).SetEase(Ease.Linear).OnComplete(StopStarsAnimation).SetTarget(gameObject);
        }

        /// <summary>
        /// Picks the share state from the last leaderboard, in priority order: BeatPlayer,
        /// WinAfterLose, NewScore, then none. With no leaderboard, or no entry for the player, the
        /// state is left as Show set it.
        /// </summary>
        private void CheckCurrentStateShare(int newScore)
        {
            DataCashLeaderboard leaders = DataUserLeaderboard.Instance.LastLeaderBoard;
            int currentPosition = 0;
            int losePosition = 1;
            if (ProfileController.Instance.Current == null || ProfileController.Instance.Current.User == null)
            {
                Debug.LogError("Error with ProfileController");
            }
            if (leaders != null)
            {
                IHighScoreResult myNewResult = leaders.table.GetResult(ProfileController.Instance.Current.User.ID);
                if (myNewResult == null)
                {
                    Debug.LogError("null myNewResult");
                    return;
                }
                currentPosition = myNewResult.Number;

                // Leaderboard numbers are ranks, so the next number is the player directly below.
                // For example, the player is now rank 3 with 5000 points and had a best of 4000 at
                // start, and rank 4 holds 4500. The player has moved past rank 4, so that user
                // becomes _losePlayer.
                losePosition = currentPosition + 1;
                IHighScoreResult loseResult = null;
                _losePlayer = null;

                ILevelProgress currentPlayerProgres = DataUserLeaderboard.Instance.ProgressOnStartLevel;

                if (currentPlayerProgres != null)
                {
                    //Фреш результат лучше прогресса сейчас
                    if (myNewResult.Scores > currentPlayerProgres.Points)
                    {
                        foreach (IHighScoreResult result in leaders.table.GetResults())
                        {
                            if (result.Number == losePosition)
                            {
                                loseResult = result;
                                break;
                            }
                        }

                        if (loseResult != null && loseResult.Scores > currentPlayerProgres.Points)
                        {
                            _losePlayer = loseResult.User;
                        }
                        else
                        {
                            losePosition = -1;
                        }
                    }
                }
                else
                {
                    Debug.LogError("Leaderboard.DataUserLeaderboard.Instance.ProgressOnStartLevel null");
                }

                if (_losePlayer != null)
                {
                    _curStateShare = StateWinView.BeatPlayer;
                }
                else if (currentPlayerProgres != null && leaders != null && leaders.myCurrentLevelProgress.Attemps >= 4 && currentPlayerProgres.Stars == 0)
                {
                    // Requires at least four attempts on this level and no stars before this win.
                    _curStateShare = StateWinView.WinAfterLose;
                }
                else if (currentPlayerProgres != null && newScore > currentPlayerProgres.Points)
                {
                    // Compares this round's score with the best score recorded at level start.
                    _curStateShare = StateWinView.NewScore;
                }
                else
                {
                    _curStateShare = StateWinView.none;
                }
            }
        }

        /// <summary>
        /// Only the three win states have sounds. The none state plays nothing here, and the lose
        /// sound is played in Show.
        /// </summary>
        private void PLayStateSound(StateWinView state)
        {
            switch (state)
            {
                case StateWinView.BeatPlayer:
                    BubbleBirds5.Controller.AudioManager.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.WinBeatFriend, 1f);
                    break;
                case StateWinView.NewScore:
                    BubbleBirds5.Controller.AudioManager.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.WinNewScore, 1f);
                    break;
                case StateWinView.WinAfterLose:
                    BubbleBirds5.Controller.AudioManager.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.WinAfterLose, 1f);
                    break;
            }
        }

        /// <summary>
        /// Called on each tween step with a value from 0 to 1. For example, with _scores at 8000, a
        /// value of 0.5 shows 4000. The best label follows the count once the count passes the best
        /// from level start. Stars open at a quarter, a half and three quarters of the count, about
        /// 0.75, 1.5 and 2.25 seconds in, but only up to the number earned. The flags make each
        /// star open once.
        /// </summary>
        private void OnValueUpdated(float value)
        {
            int score = (int)(value * _scores);
            _scoreLabel.text = score.ToString("### ###");
            ILevelProgress startProgress = DataUserLeaderboard.Instance.ProgressOnStartLevel;
            if (startProgress != null && score > startProgress.Points)
            {
                _bestLabel.text = score.ToString("### ###");
            }
            if (value >= 0.25f && !_starsDict[1] && _stars >= 1)
            {
                BubbleBirds5.Controller.AudioManager.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.OpenOneStar, 1f);
                SetStar(1);
            }

            if (value >= 0.5f && !_starsDict[2] && _stars >= 2)
            {
                BubbleBirds5.Controller.AudioManager.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.OpenTwoStars, 1f);
                SetStar(2);
            }

            if (value >= 0.75f && !_starsDict[3] && _stars >= 3)
            {
                BubbleBirds5.Controller.AudioManager.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.OpenThreeStars, 1f);
                SetStar(3);
            }
        }

        /// <summary>
        /// Runs when the count-up finishes. It stops the loop sound and sets the best label to the
        /// exact final score if that score beat the best from level start. It then tells listeners
        /// the stars are done.
        /// </summary>
        private void StopStarsAnimation()
        {
            StopLoopedSound();
            ILevelProgress ownBestProgress = DataUserLeaderboard.Instance.ProgressOnStartLevel;
            if (ownBestProgress != null && _scores > ownBestProgress.Points)
            {
                _bestLabel.text = _scores.ToString("### ###");
            }

            if (StarsAnimationCompleted != null)
            {
                StarsAnimationCompleted();
            }
        }

        /// <summary>
        /// Id of the looping count sound, or -1 when none is playing. It is reset after stopping,
        /// so a second stop does nothing.
        /// </summary>
        private int _audioPlayerId = -1;
        private void StopLoopedSound()
        {
            if (_audioPlayerId != -1)
            {
                BubbleBirds5.Controller.AudioManager.Instance.StopEffect(_audioPlayerId);
                _audioPlayerId = -1;
            }
        }

        /// <summary>
        /// stars is the 1-based star number. The window shakes when that star's component runs the
        /// callback.
        /// </summary>
        private void SetStar(int stars)
        {
            _starsDict[stars] = true;
            _starsComponents[stars - 1].ActiveStar(ShakeWindow);
        }

        public void HideStarstParticles()
        {
            for (int i = 0, n = _starsComponents.Length; i < n; i++)
            {
                _starsComponents[i].HideParticles();
            }
        }

        /// <summary>
        /// The back button acts as the close button.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            if (CloseButtonClicked != null)
            {
                CloseButtonClicked();
            }
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Stops the count sound first, so it does not keep playing if the popup closes mid-count.
        /// Any open leaderboard view is closed along with the popup.
        /// </summary>
        public override void BeforeHide()
        {
            StopLoopedSound();
            base.BeforeHide();
            var leaders = Singleton<UIController>.Instance.Get<LeaderboardView>();
            if (leaders != null)
            {
                leaders.Hide();
            }
        }

        /// <summary>
        /// Listeners run before the base AfterShow; in AfterHide the order is reversed.
        /// </summary>
        public override void AfterShow()
        {
            if (AfterShowAction != null)
            {
                AfterShowAction();
            }
            base.AfterShow();
        }

        public override void AfterHide()
        {
            base.AfterHide();
            if (AfterHideAction != null)
            {
                AfterHideAction();
            }
        }

        /// <summary>
        /// Can also be run from the component's context menu in the editor.
        /// </summary>
        [ContextMenu("Test shake")]
        private void ShakeWindow()
        {
            transform.DOShakePosition(_shakeDuration, _shakeStreingth, _shakeVibration, _shakeRnd, _shakeFade);
        }

        /// <summary>
        /// Returns a fixed English title for each known goal type and an empty string for any other
        /// goal.
        /// </summary>
        private string GetGoalName(LevelGoal goal)
        {
            switch (goal)
            {
                case LevelGoal.Animal:
                    return "Save the Animals!";
                case LevelGoal.Boss:
                    return "Boss Battle!";
                case LevelGoal.Cages:
                    return "Break the Cages!";
                case LevelGoal.Nest:
                    return "Free the Nest!";
                default:
                    return string.Empty;
            }
        }
    }
}
