/*
 * Drives the bonus-location entry button on a screen and the transition into that location. The
 * button shows one of three states from the controller: locked with an unlock-level label, active
 * with a countdown, or hidden, and the stored click action changes with the state. Entering the
 * location shows a loading screen and downloads the content pack if it is missing. It then waits
 * for the location to initialise, navigates to its scene, hides the loading screen and reports the
 * level and source to analytics. While the object is enabled, global events for timer state,
 * server time and Facebook connection keep the button current.
 */
using System;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Settings;
using BubbleBirds5.Logger;
using BubbleBirds5.Queue;
using BubbleBirds5.View.Helpers;
using CalveVel.Controller;
using CalveVel.Download;
using CalveVel.Download.Model;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using Assets.Scripts.CalveVel.Download;

namespace BubbleBirds5.BonusLocation.View
{
    public class TransitionBonuseLocationManager: MonoBehaviour
    {
        private const string UNLOCK_TEXT_KEY = "Quests/Quest_icon_level";
        private const string UNLOCK_TEXT_FORMAT = "{0} {1}";
        [SerializeField]
        private UIButton _btnNews;
        [SerializeField]
        private UILabel _lblTimer;
        [SerializeField]
        private GameObject _lockedIcon;
        [SerializeField]
        private UILabel _unlockLeveLabel;
        
        private CustomLogProvider _logger;
        private IBonusLocationController _bonuseLocation;
        private string _openLocationSource = string.Empty;
        private Action _onClickBtn;
        /// <summary>
        /// Static, so the automatic news popup is queued at most once across all instances in the
        /// process, not once per screen.
        /// </summary>
        private static bool _alreadyShow;
        
        private void Awake()
        {
            // Awake runs before OnEnable, so the controller is resolved before OnEnable reads
            // IsAvailable.
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;            
            _bonuseLocation = PermanentSingleton<BonusLocationController>.Instance;
            _btnNews.onClick.Add(new EventDelegate(OnClickBtn));
            UpdateStateBtn();
        }

        private void OnEnable()
        {
            GEvents.AddListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeStateTimer);
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnChangeTime);
            GEvents.AddListener<GE_Common.ConnectToFacebook>(OnConnectFB);
            // Only tries to queue the news popup when the location is available;
            // AutoShowBonusLocationNews additionally requires it to be active.
            if (_bonuseLocation.IsAvailable)
            {
                AutoShowBonusLocationNews();
            }
        }
        
        private void OnDisable()
        {
            // Removing the same three listeners added in OnEnable stops a disabled button from
            // reacting and avoids duplicate handlers after re-enabling.
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnChangeTime);
            GEvents.RemoveListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeStateTimer);
            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(OnConnectFB);
        }

        private void OnChangeTime(GE_Common.UpdateServerTime e)
        {
            // Server time ticks refresh the countdown only in the state where the timer label is
            // shown.
            if (_bonuseLocation.IsAvailable  && _bonuseLocation.IsActive)
                UpdateTimer();
        }
        
        private void OnConnectFB(GE_Common.ConnectToFacebook e)
        {
            UpdateStateBtn();
        }
        
        private void OnChangeStateTimer(GE_TemporaryItem.ChangeStateActiveItem e)
        {
            // Events for other temporary items are ignored; only the location's end-bonus timer
            // changes the button.
            if (e.item.Id.Equals(_bonuseLocation.TimerEndBonus.Id))
            {
                if (e.item.IsActive)
                {
                    // A timer turning active queues the news popup, at most once because of the
                    // static flag, before the button state is refreshed.
                    AutoShowBonusLocationNews();
                }
                UpdateStateBtn();
            }
        }

        private void OnClickBtn()
        {
            // Goes through _onClickBtn, so a click does whatever the current state assigned, and
            // nothing at all when the button is hidden.
            _onClickBtn?.Invoke();
        }

        private void UpdateStateBtn()
        {
            // Locked: the button stays visible with a lock icon and the unlock level, and a click
            // only opens the news window.
            if (!_bonuseLocation.IsAvailable)
            {
                NGUITools.SetActive(_lockedIcon.gameObject, true);
                NGUITools.SetActive(_btnNews.gameObject, true);
                SetUnlockLevelInner(_bonuseLocation.MinLevel);
                
                _onClickBtn = OnBtnNewsClick;
            }
            else if (_bonuseLocation.IsAvailable && _bonuseLocation.IsActive)
            {
                NGUITools.SetActive(_lockedIcon.gameObject, false);
                NGUITools.SetActive(_btnNews.gameObject, true);
                UpdateTimer();
                _onClickBtn = OnBonusLocationButtonClick;
            }
            else
            {
                // Available but inactive: the button is hidden and clicks do nothing.
                NGUITools.SetActive(_btnNews.gameObject, false);
                _onClickBtn = null;
            }
        }

        private void OnBtnNewsClick()
        {
            // Null is passed because the news handler does not use its argument.
            OnShowBonusLocationNews(null);
        }

        private void OnContentLoaded(IContentProcessResult result, object obj)
        {
            _logger.Log(this, string.Format("PackLoaded {0}", result));
            // Only Ok proceeds to the scene. Every other state shows an error box whose result
            // goes to MessageBoxCallback.
            if (result.State == ProcessResultState.Ok)
            {
                PermanentSingleton<LoadingController>.Instance.View.ShowPercentRoot(false);
                LoadBonuseLoactionScene();
            }
            else
            {
                _logger.Log(this, "OnContentLoaded show message");
                if (result.State == ProcessResultState.NoSpace)
                {
                    // Out of space offers only Ok, so closing the box retries the transition.
                    MessageBox.Show(string.Format(GameplaySettings.Messages.MsgUnableUnpackContent, result.Description),
                        MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Error, 
                        MessageBox.MessageBoxButtons.Ok, MessageBoxCallback, 
                        errorType:MessageBox.ErrorPopupType.UnpackError);
                }
                else if (result.State == ProcessResultState.SaveError)
                {
                    // A save error offers Ok or Cancel; Cancel only hides the loading screen
                    // without retrying.
                    MessageBox.Show(string.Format(GameplaySettings.Messages.MsgUnableSaveFile, result.Description),
                        MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Error, 
                        MessageBox.MessageBoxButtons.OkCancel, MessageBoxCallback,
                        errorType:MessageBox.ErrorPopupType.FileSaveError);                    
                }
                else
                {                    
                    // Any other failure state shows the generic server-unavailable message.
                    MessageBox.Show(GameplaySettings.Messages.ServerNotAvailable,
                        MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Error, 
                        MessageBox.MessageBoxButtons.Ok, MessageBoxCallback,
                        errorType:MessageBox.ErrorPopupType.ContentDownloadError);
                }
            }
        }

        private void MessageBoxCallback(MessageBox.DialogResult arg1, object arg2)
        {
            _logger.LogFormat(this, "MessageBoxCallback: {0}", arg1);
            // This attempt's loading screen is hidden first; Ok or Yes retries the whole
            // transition, download check included, which shows it again.
            PermanentSingleton<LoadingController>.Instance.Hide(nameof(TransitionBonuseLocationManager), nameof(TransitionBonuseLocation));
            if (arg1 == MessageBox.DialogResult.Ok || arg1 == MessageBox.DialogResult.Yes)
            {
                TransitionBonuseLocation("QuestNews");
            }
        }

        private void TransitionBonuseLocation(string source)
        {
            // Stored for the analytics call made once the location scene is reached.
            _openLocationSource = source;
            PermanentSingleton<LoadingController>.Instance.Show(nameof(TransitionBonuseLocationManager), nameof(TransitionBonuseLocation), true);
            // If the pack is already present, the download is skipped and the scene loads straight
            // away. Otherwise OnContentLoaded continues the flow.
            if (PermanentSingleton<ContentController>.Instance.CheckContent(_bonuseLocation.ContentPack))
            {
                LoadBonuseLoactionScene();
            }
            else
            {
                PermanentSingleton<ContentController>.Instance.ForseGetContent(_bonuseLocation.ContentPack, OnContentLoaded, null);
            }
        }

        private void LoadBonuseLoactionScene()
        {
            _bonuseLocation.CheckLocationInit(OnInitLocation);
        }

        private void OnInitLocation()
        {
            // The loading screen is hidden with the same two keys used to show it in
            // TransitionBonuseLocation.
            PermanentSingleton<NavigationManager>.Instance.Next(CalveVel.Application.ApplicationInfo.GetSceneName(CalveVel.Application.TypeScenes.bonusLocation));
            PermanentSingleton<LoadingController>.Instance.Hide(nameof(TransitionBonuseLocationManager), nameof(TransitionBonuseLocation));
            // The analytics event reports the level number of the last location-level progress
            // entry together with the stored source.
            var playerLevel = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.BonusLocationOpened(playerLevel, _openLocationSource);
        }

        private void AutoShowBonusLocationNews()
        {
            if (!_alreadyShow && _bonuseLocation.IsActive)
            {
                _alreadyShow = true;
                // Registered under the same key that OnCloseNews reports as completed; the queue
                // calls OnShowBonusLocationNews when the item's turn comes.
                PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueBonusLocation", OnShowBonusLocationNews, 13, null);
            }
        }
        
        private void OnShowBonusLocationNews(object obj)
        {
            var view = Singleton<BubbleBirds5.Controller.UIController>.Instance.Get<BonusLocationNewsWindow>();
            BonusLocationNewsWindow.ShowParams showParams = new BonusLocationNewsWindow.ShowParams();
            showParams.OnClickOk = OnNewsWindowOkBtnClick;
            showParams.OnHide = OnCloseNews;
            // The window receives the availability flag, the unlock text and two callbacks. Ok
            // starts the transition with source QuestNews, and hiding completes the queue item.
            showParams.IsAvailable = _bonuseLocation.IsAvailable;
            showParams.BlockText = GetUnlockText(_bonuseLocation.MinLevel);
            view.Show(showParams);
        }

        private void OnBonusLocationButtonClick()
        {
            TransitionBonuseLocation("QuestButton");
        }

        private void OnNewsWindowOkBtnClick()
        {
            TransitionBonuseLocation("QuestNews");
        }

        private void OnCloseNews()
        {
            // Reports the queue item as completed under its registration key, then hides the
            // window.
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueBonusLocation");
            Singleton<BubbleBirds5.Controller.UIController>.Instance.Get<BonusLocationNewsWindow>().Hide();
        }
        
        private void SetUnlockLevelInner(int level)
        {
            _unlockLeveLabel.text = GetUnlockText(level);

        }

        private string GetUnlockText(int level)
        {
            string locName = I2.Loc.ScriptLocalization.Get(UNLOCK_TEXT_KEY);
            // Joins the localized label and the level with a space; for example, label "Level" and
            // level 15 give "Level 15".
            return string.Format(UNLOCK_TEXT_FORMAT, locName, level.ToString());
        }

        private void UpdateTimer()
        {
            // The total remaining seconds of the end-bonus timer are formatted into the label.
            TimeSpan remainTime = _bonuseLocation.TimerEndBonus.RemainTime; 
            _lblTimer.text = TimeHelper.GetLocalizeTime(remainTime.TotalSeconds, 2, false, TimeFormat.All);
        }

    }
}
