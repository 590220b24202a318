/*
 * Starts a bonus level when the view reports StartLevel. With energy left, it loads the current
 * level and moves to the game scene; otherwise it opens the energy refill popup. Init must be
 * called first with the shared event manager, because Initialize subscribes to that manager.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using BubbleBirds5.Game;
using BubbleBirds5.Initializer;
using BubbleBirds5.Logger;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.BonusLocation.Logic
{
    public class BonusMenuController : MonoBehaviour, IInitializeItem
    {
        [SerializeField]
        private BonusViewController _view;
        private EventsManager<MenuBonuseLoactionEvent> _eventsManager;
        private CustomLogProvider _logger;
        private IBonusLocationController _bonuseLocation;

        public void Initialize(Action onComplete)
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;

            _eventsManager.AddListener<StartLevel>(OnStartLevel);

            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void Destroy()
        {
        }

        public void Init(EventsManager<MenuBonuseLoactionEvent> eventsManager, IBonusLocationController bonuseLocation)
        {
            _bonuseLocation = bonuseLocation;
            _eventsManager = eventsManager;
        }

        private void OnStartLevel(StartLevel e)
        {
            StartLevel();
        }

        private void StartLevel()
        {
            // With zero or less energy no level is loaded, and the refill popup opens with this
            // place name instead.
            if (_bonuseLocation.Energy.CurrentValue > 0)
            {
                var levelData = _bonuseLocation.LevelProgress.CurrentLevel;

                _logger.LogFormat(this, "Start LoadLevel: {0}", levelData.LevelId);
                // Loading stays up until LoadLevelCallback hides it with the same key pair,
                // whether or not the level loaded.
                LoadingController.Instance.Show("BonusMenuController", "StartLevel");
                LevelController.Instance.LoadLevel(levelData.LevelId, levelData.LevelNumber, LoadLevelCallback, string.Empty, "bonuseLocation");
            }
            else
            {
                RefillEnergyController.Instance.RefillEnergy("BonuseLocation.LoadOutPopup");
            }
        }

        private void LoadLevelCallback(BubbleBirds5.Model.Level.Level level)
        {
            if (level != null)
            {
                // The loaded level is passed through BonusLevelPreProcessor, and the result
                // replaces LevelController's current level before the switch to the game scene.
                LevelController.Instance.CurrentLevel = new BonusLevelPreProcessor(level).UpdateLevel();
                NavigationManager.Instance.Next(ApplicationInfo.GetSceneName(TypeScenes.game));
            }
            else
            {
                // On a null level there is no scene switch: the menu stays and only an error is
                // logged.
                _logger.LogExceptionFormat(this, "LoadLevel error! Level is null!");
            }

            LoadingController.Instance.Hide("BonusMenuController", "StartLevel");
        }
    }
}
