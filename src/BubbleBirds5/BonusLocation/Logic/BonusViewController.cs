/*
 * Drives the bonus location menu UI: the play, info, energy, coins and return buttons, the chest
 * progress view and Escape handling. The three-argument Initialize wires in the location
 * controller and the event managers. It must run before the IInitializeItem Initialize, which
 * subscribes to button clicks, chest progress updates and key presses. Play only reports
 * StartLevel on the local event manager, leaving level loading to its listener, while
 * UpdateChestProgress from the global manager refreshes the progress view.
 */
using System;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.BonusLocation.View;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Initializer;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Helpers;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using CalveVel.View;
using CalveVel.View.Popups;

namespace BubbleBirds5.BonusLocation.Logic
{
    public class BonusViewController : MonoBehaviour, IBonusViewController, IInitializeItem
    {
        [SerializeField]
        private BonusMenuView _menu;
        [SerializeField]
        private BonusProgressView _progress;
        [SerializeField]
        private UIButton _playButton;
        [SerializeField]
        private UIButton _infoButton;
        [SerializeField]
        private GameObject _blocerUI;

        private EventsManager<GlobalBonuseLoactionEvent> _globalEventsManager;
        private EventsManager<MenuBonuseLoactionEvent> _localEventsManager;

        private IBonusLocationController _bonusLocationController;

        /// <summary>
        /// While the blocker object is active it covers the UI and stops input.
        /// </summary>
        private bool ActiveBlockerUI { set { NGUITools.SetActive(_blocerUI, value); } }

        public void Initialize(Action onComplete)
        {
            //add events listeners
            _playButton.onClick.Add(new EventDelegate(OnPlayClicked));
            _infoButton.onClick.Add(new EventDelegate(OnInfoClicked));
            _globalEventsManager.AddListener<UpdateChestProgress>(OnUpdateChestProgress);

            //set up progress view
            _progress.Initialize(_bonusLocationController.Progress);

            // The key listener added here is removed in OnDisable, not in Destroy.
            PermanentSingleton<UIEventManager>.Instance.AddAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);

            if (onComplete != null) { onComplete(); }
        }

        public void Initialize(IBonusLocationController bonusLocationController, EventsManager<GlobalBonuseLoactionEvent> globalEventsManager, EventsManager<MenuBonuseLoactionEvent> localEventsManager)
        {
            _globalEventsManager = globalEventsManager;
            _localEventsManager = localEventsManager;
            _bonusLocationController = bonusLocationController;
            // The menu display is set up at wiring time, before the init chain runs, from the
            // location's energy and end timer.
            _menu.Initialize(bonusLocationController.Energy, bonusLocationController.TimerEndBonus);
            _menu.SetHandlers(OnAddEnergyClicked, OnAddCoinsClicked, OnReturnClicked);
        }

        public void StartAnimProgress(Action onComplete)
        {
            // Input stays blocked for the whole animation and is released just before onComplete
            // runs.
            ActiveBlockerUI = true;
            _progress.AnimateProgress(() =>
            {
                ActiveBlockerUI = false;
                if (onComplete != null) { onComplete(); }
            });
        }

        public void UpdateCoinsState()
        {
            _menu.UpdateCoins();
        }

        public void Destroy()
        {
            _globalEventsManager.RemoveListener<UpdateChestProgress>(OnUpdateChestProgress);
        }

        private void OnDisable()
        {
            // The manager may already be gone during teardown, so its existence is checked before
            // unsubscribing.
            if (PermanentSingleton<UIEventManager>.Exist)
            {
                PermanentSingleton<UIEventManager>.Instance.RemoveAction(
                    UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
            }
        }

        /// <summary>
        /// Start loading level
        /// </summary>
        private void OnPlayClicked()
        {
            _localEventsManager.Report(this, new StartLevel());
        }

        /// <summary>
        /// OnInfo button handler
        /// </summary>
        private void OnInfoClicked()
        {
            Singleton<UIController>.Instance.Get<BonusLocationNewsWindow>().Show(new BonusLocationNewsWindow.ShowParams
            {
                IsAvailable = true
            });
        }

        /// <summary>
        /// OnAddEnergy button handler
        /// </summary>
        private void OnAddEnergyClicked()
        {
            RefillEnergyController.Instance.RefillEnergy("BonusLocation");
        }

        /// <summary>
        /// OnAddCoins button handler
        /// </summary>
        private void OnAddCoinsClicked()
        {
            // Coins are refreshed once the shop finishes showing, through OnCompleteShow.
            ShopViewController.Instance.Show("BonusLocation", new ShopViewController.ShowParameteres
            {
                OnCompleteShow = UpdateCoinsState
            });
        }

        /// <summary>
        /// OnReturn button handler
        /// </summary>
        private void OnReturnClicked()
        {
            NavigationManager.Instance.Next(ApplicationInfo.GetSceneName(TypeScenes.menu));
        }

        /// <summary>
        /// Update progress in UI
        /// </summary>
        private void OnUpdateChestProgress(UpdateChestProgress e)
        {
            _progress.SetNewState();
        }

        private void InstanceOnKeyUp(KeyCode keyCode)
        {
            // Only Escape is handled, and only when no other UI handler took the key, a popup
            // container exists and no popup is open.
            var keyCodeIsEscape = keyCode == KeyCode.Escape;
            if (!keyCodeIsEscape)
            {
                return;
            }

            var objectIsNotHandleByUiEvent = !PermanentSingleton<UIEventManager>.Instance.Handled;
            var popupContainerExist = PopupsContainer.Exist;
            var currentPopupIsNull = Singleton<PopupAnimatedController>.Instance.GetCurrentPopup() == null;

            if (objectIsNotHandleByUiEvent && popupContainerExist && currentPopupIsNull)
            {
                OnBackClicked();
            }
        }

        private void OnBackClicked()
        {
            // Back is ignored while a message box shows. An open window takes priority and is
            // stepped back to the previous one. A blocked UI also ignores back. Only in the
            // remaining case does the menu scene load.
            if (Singleton<MessageBox>.Instance.IsShow)
            {
                return;
            }
            
            if (Singleton<WindowController>.Exist)
            {
                if (Singleton<WindowController>.Instance.GetCurrentWindow() != null
                        && Singleton<WindowController>.Instance.GetCurrentWindow().IsShow)
                {
                    Singleton<WindowController>.Instance.ShowPrevious();
                    return;
                }
            }

            if (GameplaySettings.Common.IsBlockedUI)
            {
                return;
            }

            OnReturnClicked();
        }
    }
}
