/*
 * Runs a settings popup that slides in sideways and shows the player's music, sound and tutorial
 * settings and the user's account type. Most button clicks are passed on as C# events for an
 * outside controller to handle. The music, sound and tutorial buttons write straight to the
 * settings component, and the widgets change only when the property-change callback comes back.
 * Subscriptions to settings, user changes and the Facebook-connect global event are added in
 * OnEnable and removed in OnDisable. Showing slides _movePart from (_windowXSize, 0) to the
 * origin; hiding slides it back and only then calls the base Hide.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Tutorial;
using CalveVel.View.Popups;
using Users = CalveVel.Users;

namespace BubbleBirds5.View.Settings
{
    public class SettingsView : PopupAnimated
    {
        /// <summary>
        /// Each event is raised by its matching button handler, which checks for null first, so a
        /// button with no subscriber does nothing.
        /// </summary>
        public event Action FBConnectButtonClicked;
        public event Action FBLikeButtonClicked;
        public event Action InviteFriedsButtonClicked;
        public event Action CommunityButtonClicked;
        public event Action NewsButtonClicked;
        public event Action HelpButtonClicked;
        public event Action CreditsButtonClicked;
        public event Action StoryButtonClicked;
        public event Action RestorePurchaseButtonClicked;
        public event Action RateUsButtonClicked;
        public event Action GPGSButtonClicked;

        [SerializeField]
        private Transform _movePart;
        [SerializeField]
        private float _windowXSize = 400;
        [SerializeField]
        private float _speedMove = 1;

        [SerializeField] private UIButton _closeButton;
        [SerializeField] private UIButton _addCloseButton;

        [SerializeField] private UIScrollView _scrollView;
        [SerializeField] private GameObject _fbConnectBlock;
        [SerializeField] private UIButton _fbConnectButton;
        [SerializeField] private UIButton _fbLikeButton;
        [SerializeField] private UIButton _musicButton;
        [SerializeField] private UISprite _iconMusic;
        [SerializeField] private UIButton _soundButton;
        [SerializeField] private UISprite _iconSound;
        [SerializeField] private GameObject _rateUsGameObject;
        [SerializeField] private UIButton _rateButton;
        [SerializeField] private UIButton _tutorialButton;
        [SerializeField] private UILabel _tutorialLabel;
        [SerializeField] private UIButton _inviteFriendsButton;
        [SerializeField] private UIButton _newsButton;
        [SerializeField] private UIButton _creditsButton;
        [SerializeField] private UIButton _communityButton;
        [SerializeField] private UIButton _helpButton;
        [SerializeField] private UIButton _storyButton;
        [SerializeField] private UIButton _restorePurchaseButton;
        [SerializeField] private UIButton _gpgsButton;
        /// <summary>
        /// Active only when the build settings flag IsShowBtnLocalize is set; this is checked again
        /// each time the view is enabled.
        /// </summary>
        [SerializeField] private GameObject _objSelectLang;
        
        private PlayerSettingsComponent _gameSettings;

        /// <summary>
        /// Setting this pushes the current music, sound and tutorial values into the widgets at
        /// once and subscribes to later changes. A null value does neither.
        /// </summary>
        public PlayerSettingsComponent Settings
        {
            get
            {
                return _gameSettings;
            }
            set
            {
                _gameSettings = value;
                ApplySettings();
            }
        }

        private Users.User _userData;

        /// <summary>
        /// The new user is applied at once only while the popup is showing; otherwise the next
        /// OnEnable applies it.
        /// </summary>
        public Users.User User
        {
            get
            {
                return _userData;
            }
            set
            {
                _userData = value;
                if (Showed)
                {
                    ApplyUser(User);
                }
            }
        }

        void OnEnable()
        {
            NGUITools.SetActive(_objSelectLang, BuildDataSettings.Get.IsShowBtnLocalize);

            if (Settings != null)
            {
                Settings.AddPropertyChangeAction(SettingsOnPropertyChanged);
            }

            if (_userData != null)
            {
                // Removing the handler before adding it leaves exactly one subscription, even if
                // OnEnable runs again with the same user. Removing a handler that is not attached
                // does nothing.
                _userData.Change -= UserDataOnChange;
                _userData.Change += UserDataOnChange;
            }

            // When the Facebook connection succeeds, the connect and like buttons are swapped by
            // CheckStateBtnFB.
            GEvents.AddListener<GE_Common.ConnectToFacebook>(OnConnectToFBSuccess);

            // Applied on every enable, so a user assigned while hidden still updates the connect
            // block.
            ApplyUser(User);
        }

        void OnDisable()
        {
            if (Settings != null)
            {
                Settings.RemovePropertyChangeAction(SettingsOnPropertyChanged);
            }

            if (_userData != null)
            {
                _userData.Change -= UserDataOnChange;
            }

            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(OnConnectToFBSuccess);
        }

        private void UserDataOnChange(Users.User userData)
        {
            ApplyUser(userData);
        }

        /// <summary>
        /// Property names are matched as exact strings. The tutorial value is stored as the enum
        /// member's name, so a string that names no member makes Enum.Parse throw. The music and
        /// sound values must be boxed bools, or the cast throws.
        /// </summary>
        private void SettingsOnPropertyChanged(IProfileComponent component, string propertyName, object value)
        {
            if (propertyName == "music")
            {
                ApplyMusic((bool)value);
            }
            if (propertyName == "sound")
            {
                ApplySound((bool)value);
            }
            if (propertyName == "tutorial")
            {
                ApplyTutorial((TutorialShowType)Enum.Parse(typeof(TutorialShowType), (string)value));
            }
        }

        /// <summary>
        /// With no settings component this does nothing, and the widgets keep whatever they last
        /// showed.
        /// </summary>
        private void ApplySettings()
        {
            if (Settings != null)
            {
                ApplyMusic((bool) Settings.GetPlayerSettings("music"));
                ApplySound((bool)Settings.GetPlayerSettings("sound"));
                ApplyTutorial((TutorialShowType)Enum.Parse(typeof(TutorialShowType), (string)Settings.GetPlayerSettings("tutorial")));

                Settings.AddPropertyChangeAction(SettingsOnPropertyChanged);
            }
        }

        private void ApplyMusic(bool state)
        {
            if (_iconMusic != null)
            {
                // For example, false selects "music_off" and true selects "music_on"; a missing
                // icon reference is skipped.
                _iconMusic.spriteName = !state ? "music_off" : "music_on";
            }
        }

        private void ApplySound(bool state)
        {
            if (_iconSound != null)
            {
                _iconSound.spriteName = !state ? "sound_off" : "sound_on";
            }
        }

        private void ApplyTutorial(TutorialShowType type)
        {
            if (_tutorialLabel != null)
            {
                // The localization key is "Buttons/" followed by the enum member's name, so each
                // tutorial mode needs its own entry under Buttons.
                _tutorialLabel.text = ScriptLocalization.Get(string.Format("Buttons/{0}", type));
            }
        }

        private void ApplyRate(bool state)
        {
            if (_rateUsGameObject != null)
            {
                // The rate block is hidden when state is true and shown when it is false.
                NGUITools.SetActive(_rateUsGameObject, !state);
            }
        }

        private void ApplyUser(Users.User user)
        {
            // The early return tests the User property, not the argument. Past it, a null argument
            // hides the block, and only an Anonymus user shows it.
            if (User == null) return;

            if (_fbConnectBlock != null)
            {
                NGUITools.SetActive(_fbConnectBlock, user != null && user.Type == Users.UserType.Anonymus);
            }
        }

        void Awake()
        {
            // The two close buttons are used without a null check, so both must be assigned. Every
            // other button is optional and gets no handler if it is missing.
            _closeButton.onClick.Add(new EventDelegate(OnCloseButtonClicked));
            _addCloseButton.onClick.Add(new EventDelegate(OnCloseButtonClicked));

            if (_soundButton != null)
            {
                _soundButton.onClick.Add(new EventDelegate(OnSoundButtonClicked));
            }
            if (_musicButton != null)
            {
                _musicButton.onClick.Add(new EventDelegate(OnMusicButtonClicked));
            }
            if (_rateButton != null)
            {
                _rateButton.onClick.Add(new EventDelegate(OnRateButtonClicked));
            }
            if (_tutorialButton != null)
            {
                _tutorialButton.onClick.Add(new EventDelegate(OnTutorialButtonClicked));
            }
            if (_fbConnectButton != null)
            {
                _fbConnectButton.onClick.Add(new EventDelegate(OnFBConnectButtonClicked));
            }
            if (_fbLikeButton != null)
            {
                _fbLikeButton.onClick.Add(new EventDelegate(OnFBLikeButtonClicked));
            }
            if (_inviteFriendsButton != null)
            {
                _inviteFriendsButton.onClick.Add(new EventDelegate(OnInviteFriendsButtonClicked));
            }
            if (_communityButton != null)
            {
                _communityButton.onClick.Add(new EventDelegate(OnCommunityButtonClicked));
            }
            if (_newsButton != null)
            {
                _newsButton.onClick.Add(new EventDelegate(OnNewsButtonClicked));
            }
            if (_helpButton != null)
            {
                _helpButton.onClick.Add(new EventDelegate(OnHelpButtonClicked));
            }
            if (_creditsButton != null)
            {
                _creditsButton.onClick.Add(new EventDelegate(OnCreditsButtonClicked));
            }
            if (_storyButton != null)
            {
                _storyButton.onClick.Add(new EventDelegate(OnStoryButtonClicked));
            }
            if (_restorePurchaseButton != null)
            {
                _restorePurchaseButton.onClick.Add(new EventDelegate(OnRestorePurchasesButtonClicked));
            }
            if (_gpgsButton != null)
            {
                _gpgsButton.onClick.Add(new EventDelegate(OnGPGSButtonClicked));
            }
        }
        
        private void OnSoundButtonClicked()
        {
            if (Settings != null)
            {
                // Flips the stored flag. The icon is not changed here but by
                // SettingsOnPropertyChanged when the component reports the change. The analytics
                // click is logged even when Settings is null.
                Settings.SetPlayerSettings("sound", !(bool)Settings.GetPlayerSettings("sound"));
            }

            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogButtonClick("sound");
        }

        private void OnMusicButtonClicked()
        {
            if (Settings != null)
            {
                Settings.SetPlayerSettings("music", !(bool)Settings.GetPlayerSettings("music"));
            }

            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogButtonClick("music");
        }
        
        private void OnRateButtonClicked()
        {
            if (RateUsButtonClicked != null)
            {
                RateUsButtonClicked();
            }
        }

        private void OnTutorialButtonClicked()
        {
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogButtonClick("tutorial");
            if (Settings != null)
            {
                // Steps to the next tutorial mode and wraps around. With three members, index 2
                // becomes 3, which is not less than the count of 3, so it returns to 0. This
                // relies on the enum values running from 0 with no gaps.
                var activeType = (TutorialShowType) Enum.Parse(typeof (TutorialShowType), (string) Settings.GetPlayerSettings("tutorial"));
                var next = ((int) activeType) + 1;
                if (next >= Enum.GetValues(typeof (TutorialShowType)).Length)
                {
                    next = 0;
                }
                Settings.SetPlayerSettings("tutorial", ((TutorialShowType)next).ToString());
            }
        }

        private void OnCloseButtonClicked()
        {
            // Closing goes through CustomHide so it plays the same slide-out as any other hide.
            CustomHide();
        }

        #region Buttons Events

        private void OnFBConnectButtonClicked()
        {
            if (FBConnectButtonClicked != null)
            {
                FBConnectButtonClicked();
            }
        }
        
        private void OnFBLikeButtonClicked()
        {
            if (FBLikeButtonClicked != null)
            {
                FBLikeButtonClicked();
            }
        }

        private void OnInviteFriendsButtonClicked()
        {
            if (InviteFriedsButtonClicked != null)
            {
                InviteFriedsButtonClicked();
            }
        }

        private void OnCommunityButtonClicked()
        {
            if (CommunityButtonClicked != null)
            {
                CommunityButtonClicked();
            }
        }

        private void OnNewsButtonClicked()
        {
            if (NewsButtonClicked != null)
            {
                NewsButtonClicked();
            }
        }

        private void OnHelpButtonClicked()
        {
            if (HelpButtonClicked != null)
            {
                HelpButtonClicked();
            }
        }

        private void OnCreditsButtonClicked()
        {
            if (CreditsButtonClicked != null)
            {
                CreditsButtonClicked();
            }
        }

        private void OnStoryButtonClicked()
        {
            if (StoryButtonClicked != null)
            {
                StoryButtonClicked();
            }
        }

        private void OnRestorePurchasesButtonClicked()
        {
            if (RestorePurchaseButtonClicked != null)
            {
                RestorePurchaseButtonClicked();
            }
        }

        private void OnGPGSButtonClicked()
        {
            if (GPGSButtonClicked != null)
            {
                GPGSButtonClicked();
            }
        }

        #endregion Buttons Evants

        private void OnConnectToFBSuccess(GE_Common.ConnectToFacebook data)
        {
            CheckStateBtnFB();
        }

        /// <summary>
        /// Reads the account type from the current profile in ProfileController, not from the User
        /// property. An Anonymus user sees the connect button and not the like button; any other
        /// type gets the reverse.
        /// </summary>
        private void CheckStateBtnFB()
        {
            if (PermanentSingleton<ProfileController>.Instance.Current.User.Type == Users.UserType.Anonymus)
            {
                NGUITools.SetActive(_fbConnectButton.gameObject , true);
                NGUITools.SetActive(_fbLikeButton.gameObject , false );
            }
            else
            {
                NGUITools.SetActive(_fbConnectButton.gameObject , false);
                NGUITools.SetActive(_fbLikeButton.gameObject , true );
            }
        }

        #region PopupAnimated

        public override void Show()
        {
            // без анимации
            isNeedAnimataion = false;

            base.Show();

            // Refreshed on every show, because the account may have been connected while the popup
            // was hidden.
            CheckStateBtnFB();

            // Runs after base.Show, so this class's own slide is the only motion the window makes.
            AnimShowWindow();
        }

        public override void BeforeShow()
        {
            // The object is activated before its children. AfterHide undoes this in the reverse
            // order.
            NGUITools.SetActiveSelf(this.gameObject, true);
            NGUITools.SetActiveChildren(this.gameObject, true);
        }

        public override void AfterShow()
        {
            base.AfterShow();
        }

        void AnimShowWindow()
        {
            var data = new GE_Common.ChangeShowMainPanel();
            data.isShow = false;
            // Reports isShow false so the main panel is hidden while this popup is open;
            // AnimHideWindow reports true to bring it back.
            GEvents.Report(data);

            // Jumping to the hidden position first makes every show start from the same place,
            // wherever the last tween stopped.
            _movePart.localPosition = new UnityEngine.Vector3(_windowXSize, 0);

            BeforeShow();

            Singleton<PopupAnimatedController>.Instance.ShowDarkBack(this);

            // AfterShow runs only when the slide finishes, not when it starts.
            _movePart.DOLocalMove(new UnityEngine.Vector3(0, 0, 0), _speedMove).SetEase(Ease.Linear).OnComplete(()=>
            {
                AfterShow();
            });
        }

        void AnimHideWindow()
        {
            var data = new GE_Common.ChangeShowMainPanel();
            data.isShow = true;
            GEvents.Report(data);


            BeforeHide();

            // The dark background is hidden only if the controller singleton still exists;
            // otherwise that step is skipped.
            if(Singleton<PopupAnimatedController>.Exist) Singleton<PopupAnimatedController>.Instance.HideDarkBack(this);

            _movePart.DOLocalMove(new UnityEngine.Vector3(_windowXSize, 0 , 0), _speedMove).SetEase(Ease.Linear).OnComplete(()=>
            {
                // Calls the base Hide on purpose, because this class's Hide leads back to
                // CustomHide and would start another slide-out.
                base.Hide();
            });
        }

        public override void CustomHide()
        {
            base.CustomHide();

            AnimHideWindow();
        }

        public override void Hide()
        {
            // Any outside call to Hide is sent through CustomHide so it still plays the slide-out.
            CustomHide();
        }

        public override void AfterHide()
        {
            // The children are turned off before the object itself, the reverse of the order used
            // in BeforeShow.
            base.AfterHide();

            NGUITools.SetActiveChildren(this.gameObject, false);
            NGUITools.SetActiveSelf(this.gameObject, false);
        }

        #endregion PopupAnimated
    }
}
