/*
 * Sets up the bonus location scene. It wires the menu and view controllers to the shared bonus
 * location controller, then runs an ordered init chain. When the chain finishes, it plays the
 * progress animation, offers any chest that has been earned, and then either leaves the scene or
 * saves the new progress. One local event manager is shared so that the view can report StartLevel
 * to the menu. The two wiring calls must come before StartInit, because the chained Initialize
 * methods use the fields those calls set.
 */
using System;
using AppEngine.SceneInitializer;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using BubbleBirds5.Initializer;
using BubbleBirds5.Model;
using BubbleBirds5.Settings;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.View;

namespace AppEngine.SceneInit
{
    public class BonusLocationInitializer : SceneInitializerBase
    {
        [SerializeField]
        private BonusMenuController _bonusMenuController;

        [SerializeField]
        private BonusViewController _bonusViewController;

        [SerializeField]
        private RefillEnergyController _refillEnergyController;

        private ChestBonuseRewardManager _chestBonuseRewardManager;
        private EventsManager<MenuBonuseLoactionEvent> _localEventsManager;
        private IBonusLocationController _bonusController;
        private IInitializeManager _initManager;

        public override void Init()
        {
            _initManager = new Initializer("BonusLocationInitializer");

            // The loading screen covers the whole init chain and stays up until OnEndInit runs.
            LoadingController.Instance.Show("BonusLocationInitializer", "Init", true);
            ADController.Instance.HideBanner(true);
            // Puts the game in bonus mode before any of the chained items run.
            GameplaySettings.Game.GameMode = GameMode.bonuse;

            _localEventsManager = new EventsManager<MenuBonuseLoactionEvent>();

            _bonusController = BonusLocationController.Instance;

            _bonusMenuController.Init(_localEventsManager, _bonusController);
            _bonusViewController.Initialize(_bonusController, _bonusController.EventsManager, _localEventsManager);
            // Built only after the view is wired, because it is handed both the view and the
            // location's progress in order to show and grant chest rewards.
            _chestBonuseRewardManager = new ChestBonuseRewardManager(_bonusController.Progress, WindowController.Instance, _bonusViewController);

            var initializeBonuseLocationItem = new ProcessInitializeMaterial();
            var initMusic = new CustomProcessInitialize(OnInitMusic, null);

            // Chain order is energy refill, material, music, menu, then view, with each item added
            // as dependent on the one before it.
            _initManager.AddInitItem(_refillEnergyController);
            _initManager.AddDependentInitItem(initializeBonuseLocationItem, _refillEnergyController);
            _initManager.AddDependentInitItem(initMusic, initializeBonuseLocationItem);
            _initManager.AddDependentInitItem(_bonusMenuController, initMusic);
            _initManager.AddDependentInitItem(_bonusViewController, _bonusMenuController);

            _initManager.StartInit(OnEndInit);
        }

        private void OnDestroy()
        {
            _initManager.Destroy();
        }
        
        private void OnEndInit()
        {
            // The key passed here matches the one given to Show in Init.
            LoadingController.Instance.Hide("BonusLocationInitializer", "Init");
            // Input is blocked while progress animates, and the chest check starts only after the
            // animation ends.
            _bonusViewController.StartAnimProgress(OnEndAnimProgress);
        }

        private void OnEndAnimProgress()
        {
            _chestBonuseRewardManager.TryGiveAward(CheckEndBonusLocation);
        }

        private void CheckEndBonusLocation()
        {
            // If the location is no longer active after any reward, the scene is left. Otherwise
            // coins are refreshed and the per-chest progress is snapshotted again.
            if (!BonusLocationController.Instance.IsActive)
            {
                NavigationManager.Instance.Back();
            }
            else
            {
                _bonusViewController.UpdateCoinsState();
                BonusLocationController.Instance.Progress.SaveCurrentProgress();
            }
        }

        /// <summary>
        /// Play music theme
        /// </summary>
        private void OnInitMusic(Action onComplete, object data)
        {
           Singleton<AudioLoader>.Instance.GetClip("ST_map_1", PlayTheme, false);
            // onComplete runs right after the clip request rather than from PlayTheme, so the
            // chain goes on without waiting for the music.
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }

        /// <summary>
        /// Play music settings clip
        /// </summary>
        private void PlayTheme(AudioClip clip)
        {
           AudioManager.Instance.PlayMusic(clip);
        }
    }
}
