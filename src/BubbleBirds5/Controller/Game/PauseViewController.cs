/*
 * Singleton that connects the pause screen and the exit-confirmation screen to gameplay actions.
 * Setting either view through its property unsubscribes the old view before storing and
 * subscribing the new one. Init subscribes whatever views were serialized, and Dispose
 * unsubscribes both. Quit and Retry on the pause view open the same exit view, differing only in
 * the flag passed to Show. The exit view's confirm events then either report the result or restart
 * the level. The free boost button leads through a yes/no prompt and a rewarded video to three
 * extra shots.
 */
using UnityEngine;
using BubbleBirds5.View.Game;
using CalveVel.Controller;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.Settings;
using CalveVel.Profile;
using BubbleBirds5.Logger;
using BubbleBirds5.Game;
using BubbleBirds5.RewardVideo.Controller;

namespace BubbleBirds5.Controller.Game
{
    public class PauseViewController : CalveVel.Helpers.Singleton.Singleton<PauseViewController>
    {
        /// <summary>
        /// Serialized references that Init subscribes to directly, so they must be assigned in the
        /// scene before Init runs if the properties are never set.
        /// </summary>
        [SerializeField] private PauseView _pauseView;
        [SerializeField] private GameExitView _gameExitView;

        public PauseView PauseView
        {
            get { return _pauseView; }
            // Unsubscribing before the swap stops the old view from calling into this controller.
            // It also keeps reassigning the same view from doubling its handlers.
            set
            {
                RemoveHandlers();
                _pauseView = value;
                SetHandlers();
            }
        }

        public GameExitView GameExitView
        {
            get { return _gameExitView; }
            set
            {
                RemoveGameExitHandlers();
                _gameExitView = value;
                SetGameExitHandlers();
            }
        }

        private void SetHandlers()
        {
            if (PauseView != null)
            {
                PauseView.QuitButtonClicked += PauseViewOnQuitButtonClicked;
                PauseView.RetryButtonClicked += PauseViewOnRetryButtonClicked;
                PauseView.FreeBoostButtonClicked += PauseViewOnFreeBoostButtonClicked;
            }
        }

        /// <summary>
        /// Quit and Retry open the same exit view, told apart only by this bool argument.
        /// </summary>
        public void PauseViewOnQuitButtonClicked()
        {
            GameExitView.Show(true);
        }

        public void PauseViewOnRetryButtonClicked()
        {
            GameExitView.Show(false);
        }

        private void PauseViewOnFreeBoostButtonClicked()
        {
            MessageBox.Show("IdPauseViewAddBirds", "Would you like to watch an AD for '+3 Birds' Boost?",
                MessageBox.MessageBoxIcon.Question,
                MessageBox.MessageBoxButtons.SwitchYesNo,
                FreeBoostPopupClosed);
        }

        /// <summary>
        /// Yes and Ok both count as consent; any other result just closes the prompt.
        /// </summary>
        private void FreeBoostPopupClosed(MessageBox.DialogResult result, object obj)
        {
            if (result == MessageBox.DialogResult.Yes || result == MessageBox.DialogResult.Ok)
            {
                var ads = CalveVel.Helpers.Singleton.PermanentSingleton<RewardVideoController>.Instance;
                // The video controller reports back through OnSuccessShowAds or OnFailShowAds; the
                // string is passed through unchanged as the third argument.
                ads.StartVideo(OnSuccessShowAds, OnFailShowAds, "game.addShotCounter");
            }
        }

        private void OnSuccessShowAds()
        {
            // Adds three shots to the counter, with true passed as the second argument.
            ShotCounter.Instance.AddCounter(3, true);
        }
        
        /// <summary>
        /// Each listed failure state maps to a one-button info message shown on top; states not
        /// listed show nothing.
        /// </summary>
        private void OnFailShowAds(RewardVideoController.AdState val)
        {
            switch (val)
            {
                case RewardVideoController.AdState.noAds:
                case RewardVideoController.AdState.noInited:
                    MessageBox.Show(
                        GameplaySettings.VideoReward.MsgAdsNoAvaliable, 
                        MessageBox.ShowType.onTop, 
                        MessageBox.MessageBoxIcon.Info,
                        MessageBox.MessageBoxButtons.Ok, 
                        null);
                    break;

                case RewardVideoController.AdState.adsFail:
                    MessageBox.Show(
                        GameplaySettings.VideoReward.MsgFailAds, 
                        MessageBox.ShowType.onTop, 
                        MessageBox.MessageBoxIcon.Info,
                        MessageBox.MessageBoxButtons.Ok, 
                        null);
                    break;

                case RewardVideoController.AdState.noInternet:
                    MessageBox.Show(
                        GameplaySettings.VideoReward.FailInternetConnection, 
                        MessageBox.ShowType.onTop, 
                        MessageBox.MessageBoxIcon.Info,
                        MessageBox.MessageBoxButtons.Ok, 
                        null);
                    break;
            }
        }

        private void QuitCallback(MessageBox.DialogResult dialogResult, object tagObj)
        {
            if (dialogResult == MessageBox.DialogResult.Yes)
            {
                NavigationManager.Instance.Back();
            }
        }

        private void RemoveHandlers()
        {
            if (PauseView != null)
            {
                PauseView.QuitButtonClicked -= PauseViewOnQuitButtonClicked;
                PauseView.RetryButtonClicked -= PauseViewOnRetryButtonClicked;
                PauseView.FreeBoostButtonClicked -= PauseViewOnFreeBoostButtonClicked;
            }
        }

        /// <summary>
        /// Settings are assigned before Show so the view opens with them. Without a pause view the
        /// call does nothing.
        /// </summary>
        public void Show(PlayerSettingsComponent settings)
        {
            if (PauseView != null)
            {
                PauseView.Settings = settings;
                PauseView.Show();
            }
        }

        private void SetGameExitHandlers()
        {
            if (GameExitView != null)
            {
                GameExitView.YesButtonClickedExit += GameExitViewOnQuitClicked;
                GameExitView.YesButtonClickedRetry += GameExitViewOnRetryClick;
            }
        }

        private void GameExitViewOnQuitClicked()
        {
            // Passes false and the score reached so far to the game view's result screen.
            GameViewController.Instance.ShowResult(false, ScoreManager.Instance.CurrentScore);
        }

        private void GameExitViewOnRetryClick()
        {
            // The level is torn down first. The player then returns to the load-out popup if
            // energy is above zero, or is sent to the energy refill flow otherwise.
            this.OnExitOrRestartLevel();
            if (Energy.Logic.EnergyController.Instance.Energy > 0)
            {
                GameViewController.Instance.ReopenLoadOutPopup();
            }
            else
            {
                Shop.RefillEnergyController.Instance.RefillEnergy("Game.ExitView");
            }
        }

        private void OnExitOrRestartLevel()
        {
            GameViewController.Instance.OnExitOrRestartLevel();
        }

        private void RemoveGameExitHandlers()
        {
            if (GameExitView != null)
            {
                GameExitView.YesButtonClickedExit -= GameExitViewOnQuitClicked;
                GameExitView.YesButtonClickedRetry -= GameExitViewOnRetryClick;
            }
        }

        public override void Init()
        {
            SetHandlers();
            SetGameExitHandlers();
        }

        /// <summary>
        /// Both views are unsubscribed before base cleanup so neither keeps calling into this
        /// controller once it is disposed.
        /// </summary>
        public override void Dispose()
        {
            RemoveGameExitHandlers();
            RemoveHandlers();
            base.Dispose();
        }
    }
}
