using System;
using System.Globalization;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.EventNotificationSystem.EventMessage;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Queue;
using BubbleBirds5.ServerConfig.Logic;
using BubbleBirds5.Settings;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using UnityEngine;

namespace BubbleBirds5.MetaGame.Controller
{
    /// <summary>
    /// The meta game (event map): whether the event runs now, whether its map is the one shown,
    /// and the switch between that map and the home map. The event runs until the date the server
    /// config gives under METAGAME_END_KEY.
    /// </summary>
    public class MetaGameController : PermanentSingleton<MetaGameController>, IHandleEventMessage<SceneLoadCompleteMessage>
    {
        private const string METAGAME_END_KEY = "metagame_end_date";

        private bool _isMetaGameActive;
        private Action _onMetaMapLoaded;

        /// <summary>
        /// Raised when a building's animation on the meta map has ended.
        /// </summary>
        public event Action MetamapBuildingProccessEnd;

        /// <summary>
        /// True while the event map is shown instead of the home map. Each change is reported with
        /// GE_MetaGame.ChangeStateActiveMetaGame.
        /// </summary>
        public bool IsMetaGameActive
        {
            get { return _isMetaGameActive; }
            set
            {
                if (_isMetaGameActive == value) return;
                _isMetaGameActive = value;
                GEvents.Report(new GE_MetaGame.ChangeStateActiveMetaGame { active = value });
            }
        }

        /// <summary>
        /// True while the event has time left.
        /// </summary>
        public bool IsMetaGameAvailable
        {
            get { return RemainingTime > TimeSpan.Zero; }
        }

        /// <summary>
        /// Time left until the event ends, by server time; zero when no end date is set.
        /// </summary>
        public TimeSpan RemainingTime
        {
            get
            {
                DateTime endDate;
                if (!TryGetEndDate(out endDate)) return TimeSpan.Zero;

                var remaining = endDate - TimeManager.Instance.ServerTime;
                return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Shows the other map: the event map from the home map and back.
        /// </summary>
        public void SwitchMetaMap()
        {
            IsMetaGameActive = !IsMetaGameActive;
            NavigationManager.Instance.Reload();
        }

        /// <summary>
        /// Loads the event map and calls onLoaded once the map scene has loaded; when the event
        /// map is already shown, onLoaded is called at once.
        /// </summary>
        public void GoToMetaMap(Action onLoaded)
        {
            if (IsMetaGameActive)
            {
                if (onLoaded != null) onLoaded();
                return;
            }

            _onMetaMapLoaded = onLoaded;
            EventNotificationSystem.Global.Subscribe<SceneLoadCompleteMessage>(this);
            IsMetaGameActive = true;
            NavigationManager.Instance.Reload();
        }

        /// <summary>
        /// Queues the building's animation on the meta map; MetamapBuildingProccessEnd is raised
        /// when its turn in the show queue has passed.
        /// </summary>
        public void AnimationBuild(string buildingId)
        {
            ShowQueueController.Instance.RegisterItem(GameplaySettings.Queue.KeyMetaMapBuilding, OnBuildingTurn,
                GameplaySettings.Queue.Priority.MetaMapBuilding, buildingId);
        }

        /// <summary>
        /// Points the player at the map levels that give the resource the quest still needs.
        /// </summary>
        public void RecourceHint(TypeReward requiredResource)
        {
            if (!MapViewController.Exist || MapViewController.Instance.MapView == null) return;

            MapViewController.Instance.MapView.MapProgressView.PlayRecourceHintAnimation(requiredResource, null);
        }

        public void Handle(object sender, SceneLoadCompleteMessage eventMessage)
        {
            EventNotificationSystem.Global.Unsubscribe<SceneLoadCompleteMessage>(this);

            var onLoaded = _onMetaMapLoaded;
            _onMetaMapLoaded = null;
            if (onLoaded != null) onLoaded();
        }

        private void OnBuildingTurn(object data)
        {
            Debug.LogFormat("[{0}] AnimationBuild - OK, building: {1}", GetType().Name, data);
            ShowQueueController.Instance.CompletedItem(GameplaySettings.Queue.KeyMetaMapBuilding);

            if (MetamapBuildingProccessEnd != null)
            {
                MetamapBuildingProccessEnd();
            }
        }

        private bool TryGetEndDate(out DateTime endDate)
        {
            endDate = DateTime.MinValue;
            if (!ConfigController.Exist) return false;

            var configManager = ConfigController.Instance.ConfigManager;
            if (configManager == null || !configManager.Contain(METAGAME_END_KEY)) return false;

            return DateTime.TryParse(configManager.GetString(METAGAME_END_KEY), CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out endDate);
        }
    }
}
