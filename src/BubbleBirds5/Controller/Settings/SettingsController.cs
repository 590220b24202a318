/*
 * Wires the settings screen and its popups to game actions. Assigning a view through its property
 * runs the remove step on the old view before storing and subscribing the new one. Init attaches
 * handlers for the views set in the inspector. Button handlers log the click to analytics, then
 * open a popup, start a Facebook connection, queue the rate-us popup or open an external page. The
 * Play Games popup forwards achievement and leaderboard clicks to a play-game manager that is
 * resolved on first use.
 */
using System.Collections;
using BubbleBirds5.GPGS;
using BubbleBirds5.Logger;
using BubbleBirds5.ServiceLocator;
using BubbleBirds5.View.Settings;
using BubbleBirds5.View.Settings.FAQ;
using Controller;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Users;
using Melteria.Logger.Logic.LogProvider;


namespace BubbleBirds5.Controller.Settings
{

    public class SettingsController : Singleton<SettingsController>
    {
        #region Constants

        /// <summary>
        /// Page opened by ShowCommunity. The community and like buttons only reach it once the
        /// profile's user type is no longer Anonymus.
        /// </summary>
        private const string FbCommunityPage = "https://community.example/game-community/"; 

        #endregion

        #region Inspector

#pragma warning disable 649
        [SerializeField] private SettingsView _settingsView;
        [SerializeField] private FAQView _faqView;
        [SerializeField] private CreditsView _creditsView;
        [SerializeField] private RateUsView _rateUsView;
        [SerializeField] private GPGSPopup _gpgsPopupView;

#pragma warning restore 649

        #endregion

        #region Settings

        /// <summary>
        /// Setter order matters: RemoveHandlers runs against the old view while the field still
        /// holds it, then SetHandlers subscribes the new one. SetHandlers also redoes the rate-us
        /// and Play Games subscriptions, and each is preceded by its own removal, so no handler is
        /// added twice.
        /// </summary>
        public SettingsView SettingsView
        {
            get { return _settingsView; }
            set
            {
                RemoveHandlers();
                _settingsView = value;
                SetHandlers();
            }
        }

        public FAQView FaqView
        {
            get { return _faqView; }
            set { _faqView = value; }
        }

        public CreditsView CreditsView
        {
            get { return _creditsView; }
            set { _creditsView = value; }
        }

        /// <summary>
        /// Same remove, store and subscribe order as SettingsView, limited to the rate and later
        /// buttons.
        /// </summary>
        public RateUsView RateUsView
        {
            get { return _rateUsView; }
            set
            {
                RemoveRateUsHandlers();
                _rateUsView = value;
                SetRateUsHandlers();
            }
        }

        /// <summary>
        /// Unsubscribing from the old popup before replacing it keeps the old popup from still
        /// calling this controller's achievement and leaderboard handlers.
        /// </summary>
        public GPGSPopup GPGSPopupView
        {
            get { return _gpgsPopupView; }
            set
            {
                UnsubcribeGPGSEvents();
                _gpgsPopupView = value;
                SubscribeGPGSEvents();
            }
        }
        #endregion

        /// <summary>
        /// Records the click as "community" in analytics before leaving for the page. It is also
        /// reached from SettingsViewOnCommunityButtonClicked for users who are not anonymous.
        /// </summary>
        public void ShowCommunity()
        {
            var ac = PermanentSingleton<AnalyticsController>.Instance;
            ac.LogButtonClick("community");
            Application.OpenURL(FbCommunityPage);
        }

        #region Handlers

        /// <summary>
        /// A null SettingsView is tolerated, and then only the popup subscriptions run. The like
        /// button shares the community handler. Play Games events are removed before being added,
        /// so repeated calls from Init and the SettingsView setter leave one subscription.
        /// </summary>
        private void SetHandlers()
        {
            _logger.Log(this, "SetHandlers");
            if (SettingsView != null)
            {
                SettingsView.RateUsButtonClicked += SettingsViewOnRateUsButtonClicked;
                SettingsView.StoryButtonClicked += SettingsViewOnStoryButtonClicked;
                SettingsView.HelpButtonClicked += SettingsViewOnHelpButtonClicked;
                SettingsView.CreditsButtonClicked += SettingsViewOnCreditsButtonClicked;
                SettingsView.RestorePurchaseButtonClicked += SettingsViewOnRestorePurchaseButtonClicked;
                SettingsView.CommunityButtonClicked += SettingsViewOnCommunityButtonClicked;
                SettingsView.FBConnectButtonClicked += SettingsViewOnFbConnectButtonClicked;
                SettingsView.FBLikeButtonClicked += SettingsViewOnCommunityButtonClicked;
                SettingsView.GPGSButtonClicked += SettingsViewOnGPGSButtonClickedHandlers;
            }

            SetRateUsHandlers();
            UnsubcribeGPGSEvents();
            SubscribeGPGSEvents();
        }

        private void SettingsViewOnRateUsButtonClicked()
        {
            _logger.LogFormat(this, "SettingsViewOnRateUsButtonClicked");

            var ac = PermanentSingleton<AnalyticsController>.Instance;
            ac.LogButtonClick("rate us");

            // The popup is not shown here. It is registered with the show queue under
            // "keyQueueRateUs", and the queue later invokes OnStartRateUs, which shows RateUsView
            // if one is assigned.
            PermanentSingleton<BubbleBirds5.Queue.ShowQueueController>.Instance.RegisterItem("keyQueueRateUs",OnStartRateUs, 0);
        }

        /// <summary>
        /// Queue callback. The data argument is ignored.
        /// </summary>
        void OnStartRateUs(object data)
        {
            if (RateUsView != null)
                RateUsView.Show();
        }

        private void SettingsViewOnStoryButtonClicked()
        {
            // The story button has no effect besides this log line.
            _logger.LogFormat(this, "SettingsViewOnStoryButtonClicked");
        }

        private void SettingsViewOnHelpButtonClicked()
        {
            _logger.LogFormat(this, "SettingsViewOnHelpButtonClicked");

            var ac = PermanentSingleton<AnalyticsController>.Instance;
            ac.LogButtonClick("help");

            // The click is still logged to analytics when no FAQ view is assigned.
            if (FaqView != null)
                FaqView.Show();
        }

        private void SettingsViewOnCreditsButtonClicked()
        {
            _logger.LogFormat(this, "SettingsViewOnCreditsButtonClicked");

            var ac = PermanentSingleton<AnalyticsController>.Instance;
            ac.LogButtonClick("credits");

            if (CreditsView != null)
                CreditsView.Show();
        }

        private void SettingsViewOnRestorePurchaseButtonClicked()
        {
            // The restore-purchase button has no effect besides this log line, and no restore flow
            // runs from it.
            _logger.LogFormat(this, "SettingsViewOnRestorePurchaseButtonClicked");
        }

        /// <summary>
        /// An Anonymus user type means no Facebook account is linked, so the click starts a
        /// Facebook connection instead of opening the page. After a successful connect,
        /// ConnectFbCallback refreshes the view, and the user must click again to reach the
        /// community page.
        /// </summary>
        private void SettingsViewOnCommunityButtonClicked()
        {
            var profileUserType = ProfileController.Instance.Current.User.Type;
            if (profileUserType == UserType.Anonymus) // нет привязанного фб аккаунта
            {
                ProfileController.Instance.ConnectFB(ConnectFbCallback, "Settings");
            }
            else
            {
                ShowCommunity();
            }
        }

        /// <summary>
        /// Unity calls this on both pause and resume. Because pauseState is ignored, _leftApp
        /// becomes true either way, and nothing here resets it.
        /// </summary>
        private void OnApplicationPause(bool pauseState)
        {
            _logger.LogFormat(this, "OnApplicationPause");
            _leftApp = true;
        }

        #region FB

        private void SettingsViewOnFbConnectButtonClicked()
        {
            _logger.LogFormat(this, "SettingsViewOnFBConnectButtonClicked");

            var ac = PermanentSingleton<AnalyticsController>.Instance;
            ac.LogButtonClick("fb connect");

            // Tags the connection request with "Settings" and hands it ConnectFbCallback to run
            // when it finishes.
            ProfileController.Instance.ConnectFB(ConnectFbCallback, "Settings");
        }

        /// <summary>
        /// Settings are reapplied only when a profile comes back and its user type is Facebook. A
        /// null profile, or one still anonymous, leaves the view as it was.
        /// </summary>
        private void ConnectFbCallback(BubbleBirds5.Model.Profile.Profile profile)
        {
            if (profile != null)
                if (profile.User.Type == UserType.Facebook)
                    ApplyFbSettings();
        }

        /// <summary>
        /// Применение настроек после фб авторизации
        /// </summary>
        private void ApplyFbSettings()
        {
            // Reads from ProfileController's current profile rather than the callback argument, so
            // the view shows whatever profile is current when this runs.
            _logger.LogFormat(this, "ApplyFbSettings");
            SettingsView.Settings = ProfileController.Instance.Current.Settings;
            SettingsView.User = ProfileController.Instance.Current.User;
        }

#endregion

        /// <summary>
        /// Удаление обработчиков событий от View
        /// </summary>
        private void RemoveHandlers()
        {
            // Mirrors SetHandlers for the settings view and the rate-us popup. The Play Games
            // popup subscriptions are handled by UnsubcribeGPGSEvents instead.
            _logger.LogFormat(this, "RemoveHandlers");

            if (SettingsView != null)
            {
                SettingsView.RateUsButtonClicked -= SettingsViewOnRateUsButtonClicked;
                SettingsView.StoryButtonClicked -= SettingsViewOnStoryButtonClicked;
                SettingsView.HelpButtonClicked -= SettingsViewOnHelpButtonClicked;
                SettingsView.CreditsButtonClicked -= SettingsViewOnCreditsButtonClicked;
                SettingsView.RestorePurchaseButtonClicked -= SettingsViewOnRestorePurchaseButtonClicked;
                SettingsView.CommunityButtonClicked -= SettingsViewOnCommunityButtonClicked;
                SettingsView.FBConnectButtonClicked -= SettingsViewOnFbConnectButtonClicked;
                SettingsView.FBLikeButtonClicked -= SettingsViewOnCommunityButtonClicked;
            }
            RemoveRateUsHandlers();
        }

        #endregion

        #region Base behaviour

        public override void Init()
        {
            // The logger must be fetched before SetHandlers, since every subscribe and unsubscribe
            // method logs through _logger.
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            base.Init();
            SetHandlers();
        }

        public void Show(PlayerSettingsComponent settings, User user)
        {
            // user must be non-null because its ID is logged before the view check. The view gets
            // User before Show and Settings after it.
            _logger.LogFormat(this, "Show({0})", user.ID);
            if (SettingsView != null)
            {
                SettingsView.User = user;
                SettingsView.Show();
                SettingsView.Settings = settings;
            }
        }

        private void SetRateUsHandlers()
        {
            _logger.LogFormat(this,"SetRateUsHandlers");
            if (RateUsView != null)
            {
                RateUsView.RateButtonClicked += RateUsViewOnRateButtonClicked;
                RateUsView.LaterButtonClicked += RateUsViewOnLaterButtonClicked;
            }
        }

        private void RateUsViewOnRateButtonClicked()
        {
            _logger.LogFormat(this,"RateUsViewOnRateButtonClicked");
            RateUsView.Hide();
            // Hides the popup first, then opens the store page from a coroutine.
            StartCoroutine(RateUsProcess());
        }

        private IEnumerator RateUsProcess()
        {
            _logger.LogFormat(this, "RateUsProcess");
            // Waits 0.1 s of scaled game time after the popup is hidden before opening the store
            // page.
            yield return new WaitForSeconds(0.1f);
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.melteria.bbv");
        }

        private void RateUsViewOnLaterButtonClicked()
        {
            _logger.LogFormat(this,"RateUsViewOnLaterButtonClicked");
            RateUsView.Hide();
        }

        private void RemoveRateUsHandlers()
        {
            _logger.LogFormat(this,"RemoveRateUsHandlers");
            if (RateUsView != null)
            {
                RateUsView.RateButtonClicked -= RateUsViewOnRateButtonClicked;
                RateUsView.LaterButtonClicked -= RateUsViewOnLaterButtonClicked;
            }
        }

        public override void Dispose()
        {
            _logger.LogFormat(this, "Dispose");
            // Detaches from the views before the base Dispose runs.
            RemoveHandlers();
            base.Dispose();
        }
        #endregion
        #region GPGS

        private void SettingsViewOnGPGSButtonClickedHandlers()
        {
            // Opens the Play Games popup, whose buttons were subscribed in SetHandlers or the
            // GPGSPopupView setter.
            GPGSPopupView.Show();
            
            _logger.LogFormat(this, "SettingsViewOnGPGSButtonClickedHandlers - OK");
        }

        //Подписываемся на события
        private void SubscribeGPGSEvents()
        {
            GPGSPopupView.AchieventButtonClickEvent += OnAchievementButtonClickHandlers;
            GPGSPopupView.LeaderboardButtonClickEvent += OnLeaderboardButtonClickHandler;
        }

        //Отписываемся от событий
        private void UnsubcribeGPGSEvents()
        {
            GPGSPopupView.AchieventButtonClickEvent -= OnAchievementButtonClickHandlers;
            GPGSPopupView.LeaderboardButtonClickEvent -= OnLeaderboardButtonClickHandler;
        }

        //Обработчик нажатия кнопки вывода окна достиженний
        private void OnAchievementButtonClickHandlers()
        {
            // The first use of _playGameManager resolves the manager through the service locator.
            _playGameManager.ShowAchievementsUI();
            _logger.LogFormat(this, "OnAchievementButtonClickHandlers - OK");
        }

        //Обработчик нажатия кнопки вывода таблицы лидеров 
        private void OnLeaderboardButtonClickHandler()
        {
            _playGameManager.ShowLeaderboardUI();
            _logger.LogFormat(this, "OnLeaderboardButtonClickHandler - OK");
        }

        private IPlayGameManager _playGameManagerInner;
        /// <summary>
        /// The first read resolves IPlayGameManager and caches it. If Resolve yields null, the ??
        /// check tries again on the next read.
        /// </summary>
        private IPlayGameManager _playGameManager
        {
            get
            {
                //Инициализируем при первом обращении
                return _playGameManagerInner ?? (_playGameManagerInner = ServiceLocator.ServiceLocator.Resolve<IPlayGameManager>());
            }
        }

        #endregion

        #region Internal Properties

        private CustomLogProvider _logger;
        private bool _leftApp;

        #endregion
    }

}
