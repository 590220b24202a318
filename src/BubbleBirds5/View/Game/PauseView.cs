/*
 * A pause popup that slides in from the right, shows sound and music icons matching the player
 * settings, and raises events for quit, retry and free-boost clicks. Showing announces that the
 * main panel should hide, activates the object and tweens _movePart from x = _windowXSize to 0.
 * Hiding reverses this and calls the base Hide only when its tween ends. The sound and music
 * buttons write the flipped value into the settings, and the icons update through the settings'
 * property-change callback, not directly.
 */
using System;
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Profile;
using DG.Tweening;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;

namespace BubbleBirds5.View.Game
{
	public class PauseView : PopupAnimated
	{
		public event Action QuitButtonClicked;
		public event Action RetryButtonClicked;
		public event Action FreeBoostButtonClicked;

		[SerializeField]
		private Transform _movePart;

		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _addCloseButton;

		[SerializeField]
		private UIButton _musicButton;

	    [SerializeField]
	    private UISprite _iconMusic;

		[SerializeField]
		private UIButton _soundButton;

	    [SerializeField]
	    private UIButton _profileButton;

        [SerializeField]
	    private UISprite _iconSound;

	    [SerializeField] 
	    private float _windowXSize = 400;

        [SerializeField]
        private float _speedMove = 1;



		[SerializeField]
		private UIButton _quitButton;

		[SerializeField]
		private UIButton _retryButton;

		[SerializeField]
		private UIButton _freeBoostButton;

		private PlayerSettingsComponent _settings;
		public PlayerSettingsComponent Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				_settings = value;
				// The icons are refreshed at once and then kept current by the change callback.
				// The stored "sound" and "music" values must be bools, or the casts throw.
				ApplySettings(Settings);
                _settings.AddPropertyChangeAction(SettingsOnPropertyChanged);
			}
		}

		private void ApplySettings(PlayerSettingsComponent settings)
		{
            if (settings != null)
			{
			    if (_iconSound != null)
			    {
			        _iconSound.spriteName = (bool) settings.GetPlayerSettings("sound") ? "sound_on" : "sound_off";
			    }

			    if (_iconMusic != null)
			    {
                    _iconMusic.spriteName = (bool)settings.GetPlayerSettings("music") ? "music_on" : "music_off";
                }
			}
		}
		
		private void SettingsOnPropertyChanged(IProfileComponent component, string propertyName, object value)
		{
			if (propertyName == "music" || propertyName == "sound")
			{
				// The as-cast gives null for any other component type, and ApplySettings ignores
				// null.
				ApplySettings(component as PlayerSettingsComponent);
			}
		}

		private void Awake()
		{
			// The close buttons append a delegate to their NGUI onClick list. The other buttons
			// assign UIEventListener.onClick, which replaces any handler already set there.
			_closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
			_addCloseButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
            UIEventListener.Get(_quitButton.gameObject).onClick = QuitButtonOnClick;
            UIEventListener.Get(_retryButton.gameObject).onClick = RetryButtonOnClick;
			UIEventListener.Get(_soundButton.gameObject).onClick = SoundButtonOnClick; 
			UIEventListener.Get(_profileButton.gameObject).onClick = ProfileButtonOnClick;
            UIEventListener.Get(_musicButton.gameObject).onClick = MusicButtonOnClick;
            UIEventListener.Get(_freeBoostButton.gameObject).onClick = FreeBoostButtonOnClick;
		}

	    public override void Show()
	    {
	        // This is set before base.Show() runs; the visible slide comes from AnimShowWindow.
	        isNeedAnimataion = false;
	        base.Show();
	        AnimShowWindow();
	    }

	    private void AnimShowWindow()
	    {
            GlobalEvents.GE_Common.ChangeShowMainPanel _changeShowMainPanell = new GlobalEvents.GE_Common.ChangeShowMainPanel();
            _changeShowMainPanell.isShow = false;
            GlobalEvents.GEvents.Report(_changeShowMainPanell);

            // The panel is placed _windowXSize units to the right before activation, then slides
            // to 0 over _speedMove seconds at constant speed.
            _movePart.localPosition = new Vector3(_windowXSize, 0);
            BeforeShow();
            Singleton<PopupAnimatedController>.Instance.ShowDarkBack(this);

            DOTween.To(() => (Vector3) _movePart.localPosition, x => _movePart.localPosition = x, new Vector3(0,0,0),
                _speedMove).SetEase(Ease.Linear).OnComplete(()=>AfterShow());

        }

        private void AnimHideWindow()
        {
            GlobalEvents.GE_Common.ChangeShowMainPanel _changeShowMainPanell = new GlobalEvents.GE_Common.ChangeShowMainPanel();
            _changeShowMainPanell.isShow = true;
            GlobalEvents.GEvents.Report(_changeShowMainPanell);

            BeforeHide();
            // The dark backdrop is skipped when no PopupAnimatedController exists.
            if (Singleton<PopupAnimatedController>.Exist)
            {
                Singleton<PopupAnimatedController>.Instance.HideDarkBack(this);
            }

            // Completion calls base.Hide(), not Hide(), because the override would route back into
            // CustomHide and start another slide-out.
            DOTween.To(() => (Vector3) _movePart.localPosition, x => _movePart.localPosition = x, new Vector3(_windowXSize, 0, 0),
                _speedMove).SetEase(Ease.Linear).OnComplete(() => base.Hide());
        }

	    public override void CustomHide()
	    {
	        base.CustomHide();
	        AnimHideWindow();
	    }

	    public override void Hide()
	    {
	        // Every hide path, the close buttons included, runs the slide-out animation.
	        CustomHide();
	    }
		
	    private void CloseButtonOnClick()
	    {
	        CustomHide();
	    }

		private void QuitButtonOnClick(GameObject go)
		{
			if (QuitButtonClicked != null)
			{
				QuitButtonClicked();
			}
		}
        
		private void RetryButtonOnClick(GameObject go)
		{
			if (RetryButtonClicked != null)
			{
				RetryButtonClicked();
			}
		}
        
		private void SoundButtonOnClick(GameObject go)
		{
            // The click is logged even when no settings are assigned. The icon changes only
            // through the property-change callback.
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogButtonClick("sound");
            if (Settings != null)
			{
				Settings.SetPlayerSettings("sound", !(bool) Settings.GetPlayerSettings("sound"));
			}
		}
        
	    private void ProfileButtonOnClick(GameObject go)
	    {
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogButtonClick("profile");
            Singleton<PlayerProfileController>.Instance.Show();
        }
        
		private void MusicButtonOnClick(GameObject go)
		{
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogButtonClick("music");
            if (Settings != null)
			{
				Settings.SetPlayerSettings("music", !(bool) Settings.GetPlayerSettings("music"));
			}
		}

		private void FreeBoostButtonOnClick(GameObject go)
		{
		    // Of the buttons handled here, only this one plays the tap sound itself.
		    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);
            if (FreeBoostButtonClicked != null)
			{
				FreeBoostButtonClicked();
			}
		}

	    public override void BeforeShow()
        {
            // The object is activated before the base call, so it is live when the base show logic
            // runs.
            NGUITools.SetActive(gameObject, true);
            base.BeforeShow();
        }

	    public override void AfterHide()
	    {
	        base.AfterHide();
            // The object is deactivated only after the base hide work, and OnDisable then
            // unsubscribes from settings changes.
            NGUITools.SetActive(gameObject, false);
        }

        private void OnEnable () 
		{
			// This pairs with the removal in OnDisable; nothing is subscribed until Settings has
			// been assigned.
			if (_settings != null)
			{
				_settings.AddPropertyChangeAction(SettingsOnPropertyChanged);
			}
		}

		private void OnDisable()
		{
			if (_settings != null)
			{
				_settings.RemovePropertyChangeAction(SettingsOnPropertyChanged);
			}
		}
	}
}
