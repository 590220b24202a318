/*
 * Builds the game's core services (chests, quests, triggers, tutorials, window visibility and the
 * quest view layer) and wires them into one object that it registers in the service locator as
 * IGameController. The constructor only creates objects and hooks events; a separate Init call
 * then initialises them in dependency order. The quest view controller reads the current game
 * state through three lookup methods passed to it as delegates. Its reward and chest requests come
 * back into this class, which routes them to the chain quest or to a chest controller. Pause and
 * exit messages pause the managers, and exit also removes the subscriptions and disposes the view
 * controller.
 */
namespace Assets.Scripts.Core.Controllers
{
    using Chests;
    using Chests.Interfaces;
    using EventNotificationSystem;
    using EventNotificationSystem.EventMessage;
    using Interfaces;
    using QuestSystem;
    using QuestSystem.Controllers;
    using QuestSystem.Factory;
    using QuestSystem.Interfaces;
    using QuestSystem.View.Interfaces;
    using BubbleBirds5.ServiceLocator;
    using TriggerSystems.Base;
    using TriggerSystems.Factory;
    using TutorialSystem.Base;
    using TutorialSystem.Factory;
    using UnityEngine;
    using View.Window;

    public class GameController
        : IGameController
        , IHandleEventMessage<ApplicationPauseMessage>
        , IHandleEventMessage<ApplicationExitMessage>
    {
        /// <summary>
        /// Created before anything else in the constructor.
        /// </summary>
        private global::QuestSystem.Interfaces.IMessageRepeater _messageRepeater;
        private global::QuestSystem.Interfaces.IQuestAnalyticsManager _analyticsManager;
        /// <summary>
        /// Gates the debug log lines in the two chest handlers.
        /// </summary>
        private bool _enableLog;

        /// <summary>
        /// Private, so instances come only from Create. Creation order matters: the chest manager
        /// must exist before the quest manager and the chest keeper, which both receive it. The
        /// trigger data controller must exist before the quest view controller, which receives it.
        /// The view controller's events can only be subscribed once that controller exists.
        /// </summary>
        private GameController()
        {
            CreateMessageRepeater();

            CreateChestManager();
            CreateQuestManager();
            CreateTriggerManager();
            CreateTutorialManager();
            CreateWindowVisabilityInformer();
            CreateQuestTriggerDataController();
            CreateQuestViewController();
            CreateQuestNotification();
            CreateQuestChestKeeper();
            SubscribeToEventMessage();
            SubscribeToQuestViewControllerEvent();

            // Registration comes after every property is assigned and every event is wired, so
            // anything that resolves IGameController from the locator gets a fully built object.
            ServiceLocator.Register<IGameController>(this);

            CreateQuestAnalyticsManager();
        }

        #region IGameController implementation
        public IQuestManager QuestManager
        {
            get;
            private set;
        }

        public IChestManager ChestManager
        {
            get;
            private set;
        }

        public ITriggerManager TriggerManager
        {
            get;
            private set;
        }

        public ITutorialManager TutorialManager
        {
            get;
            private set;
        }

        public IQuestViewController QuestViewController
        {
            get;
            private set;
        }

        public IQuestNotification QuestNotification
        {
            get;
            private set;
        }

        public IWindowVisabilityInformer WindowVisabilityInformer
        {
            get;
            private set;
        }

        public IQuestChestKeeper QuestChestKeeper
        {
            get;
            private set;
        }

        public IQuestTriggerDataController QuestTriggerDataController
        {
            get;
            private set;
        }

        #endregion IGameController implementation
        /// <summary>
        /// Treats the first entry of the keeper's chest list as the current quest chest, and
        /// returns null when the list is null or empty.
        /// </summary>
        private IChestInformer GetCurrentQuestChestInformer()
        {
            var list = QuestChestKeeper.ChestInformerList;

            if (list == null || list.Count == 0)
            {
                return null;
            }

            var chestInformer = list[0];

            return chestInformer;
        }

        private IParentalQuestInformer GetCurrentParentalInformer()
        {
            return QuestManager.QuestController;
        }

        /// <summary>
        /// Returns null rather than dereferencing when there is no quest controller yet.
        /// </summary>
        private IChainQuestInformer GetCurrentChainInformer()
        {
            return QuestManager.QuestController != null
                ? QuestManager.QuestController.CurrentChainQuest
                : null;
        }

        /// <summary>
        /// The only way to get an instance. Callers still have to call Init afterwards.
        /// </summary>
        public static IGameController Create()
        {
            return new GameController();
        }

        #region IHandleEventMessage implementation
        /// <summary>
        /// Only a message with Pause set to true pauses the managers. Resuming does nothing here,
        /// and the subscriptions stay in place.
        /// </summary>
        public void Handle(object sender, ApplicationPauseMessage eventMessage)
        {
            if (eventMessage.Pause)
            {
                PauseOrExit();
            }
        }

        /// <summary>
        /// Exit passes true, so after pausing, the global subscriptions and the view controller
        /// events are removed and the view controller is disposed.
        /// </summary>
        public void Handle(object sender, ApplicationExitMessage eventMessage)
        {
            PauseOrExit(true);
        }
        #endregion IHandleEventMessage implementation

        /// <summary>
        /// The chest database and chest manager are initialised first. Quest trigger data is
        /// initialised before the trigger manager and the view controller. The tutorial manager
        /// loads its saved state before the trigger manager fires the triggers already met, whose
        /// reactions queue tutorials and ask which are completed.
        /// </summary>
        public void Init()
        {
            ChestDataBase.Init();
            InitChestManager();
            InitQuestManager();
            InitQuestTriggerDataController();
            InitTutorialManger();
            InitTriggerManager();
            InitQuestViewController();
            InitQuestChestKeeper();
        }

        private void CreateMessageRepeater()
        {
            _messageRepeater = new global::QuestSystem.Controllers.MessageRepeater();
        }

        private void CreateChestManager()
        {
            ChestManager = ChestFactory.Controllers.CreateManager();
        }

        private void CreateQuestManager()
        {
            QuestManager = QuestFactory.Controllers.CreateQuestManager(ChestManager);
        }

        private void CreateTriggerManager()
        {
            TriggerManager = TriggerFactory.Controllers.CreateTriggerManager();
        }

        private void CreateTutorialManager()
        {
            TutorialManager = TutorialFactory.Controllers.CreateManager();
        }

        private void CreateQuestViewController()
        {
            // The three lookups are passed as method groups. The view controller therefore gets
            // the chest, parent quest and chain as they are when it invokes them, not values fixed
            // at construction.
            QuestViewController = QuestFactory.Controllers.CreateQuestViewController(
                GetCurrentQuestChestInformer,
                GetCurrentParentalInformer,
                GetCurrentChainInformer,
                QuestTriggerDataController);
        }

        private void CreateQuestNotification()
        {
            // The notification also receives the chain lookup as a delegate, so it reads the chain
            // current at each call.
            QuestNotification = QuestFactory.Controllers.CreateQuestNotification(GetCurrentChainInformer);
        }

        private void CreateWindowVisabilityInformer()
        {
            WindowVisabilityInformer = Assets.Scripts.View.Window.WindowVisabilityInformer.Create();
        }

        private void CreateQuestChestKeeper()
        {
            QuestChestKeeper = QuestFactory.Controllers.CreateQuesChestKeeper(ChestManager);
        }

        private void CreateQuestTriggerDataController()
        {
            QuestTriggerDataController = QuestFactory.Controllers.CreateQuestTriggerDataController();
        }

        private void CreateQuestAnalyticsManager()
        {
            _analyticsManager = new global::QuestSystem.QuestAnalyticsManager();
        }

        private void InitChestManager()
        {
            ChestManager.Init();
        }

        private void InitQuestManager()
        {
            QuestManager.Init();
        }

        private void InitTriggerManager()
        {
            TriggerManager.Init();
        }

        private void InitTutorialManger()
        {
            TutorialManager.Init();
        }

        private void InitQuestViewController()
        {
            QuestViewController.Init();
        }

        private void InitQuestChestKeeper()
        {
            QuestChestKeeper.Init();
        }

        private void InitQuestTriggerDataController()
        {
            QuestTriggerDataController.Init();
        }

        private void SubscribeToEventMessage()
        {
            EventNotificationSystem.Global.Subscribe<ApplicationPauseMessage>(this);
            EventNotificationSystem.Global.Subscribe<ApplicationExitMessage>(this);
        }

        private void UnsubscribeFromMessage()
        {
            EventNotificationSystem.Global.Unsubscribe<ApplicationPauseMessage>(this);
            EventNotificationSystem.Global.Unsubscribe<ApplicationExitMessage>(this);
        }

        /// <summary>
        /// Shared by pause and exit. It calls Pause on five services in a fixed order; the quest
        /// view controller, the notification and the window informer are not paused here.
        /// </summary>
        private void PauseOrExit(bool needUnsubscribe = false)
        {
            ChestManager.Pause();
            QuestManager.Pause();
            TriggerManager.Pause();
            TutorialManager.Pause();
            QuestChestKeeper.Pause();

            if (needUnsubscribe)
            {
                UnsubscribeFromMessage();
                Unsubscribe();
            }
        }

        /// <summary>
        /// The event handlers are removed before Dispose, so this controller keeps no handlers
        /// attached to the disposed object.
        /// </summary>
        private void Unsubscribe()
        {
            UnsubscribeFromQuestViewControllerEvent();

            QuestViewController.Dispose();
        }

        /// <summary>
        /// Each event maps to one handler. UnsubscribeFromQuestViewControllerEvent must mirror this
        /// list exactly, or a handler stays attached.
        /// </summary>
        private void SubscribeToQuestViewControllerEvent()
        {
            QuestViewController.NeedGetChainQuestRewardEvent += ApplyQuestChainRewardHandler;
            QuestViewController.NeedOpenChestEvent += OpenChest;
            QuestViewController.NeedGetChestRewardEvent += ApplyChestRewardHandler;
        }

        private void UnsubscribeFromQuestViewControllerEvent()
        {
            QuestViewController.NeedGetChainQuestRewardEvent -= ApplyQuestChainRewardHandler;
            QuestViewController.NeedOpenChestEvent -= OpenChest;
            QuestViewController.NeedGetChestRewardEvent -= ApplyChestRewardHandler;
        }

        private void ApplyQuestChainRewardHandler()
        {
            // Reads the chain quest that is current when the event fires and applies its reward.
            var chainController = QuestManager.QuestController.CurrentChainQuest;

            chainController.ApplyReward();
        }

        private void ApplyChestRewardHandler()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] OpenChest - OK", GetType().Name);
            }

            // Uses the first chest informer, the same one GetCurrentQuestChestInformer hands to
            // the view. A null entry ends the handler without posting analytics or applying a
            // reward.
            var chestInformer = QuestChestKeeper.ChestInformerList[0];

            if (chestInformer == null)
            {
                return;
            }

            var chestController = ChestManager.GetChestController(chestInformer.ID);

            // The prize-received analytics message is posted before the reward is applied.
            EventNotificationSystem.Global.Post(this, new global::QuestSystem.EventMessage.Analytics.EventPrizeReceivedMessage());

            chestController.ApplyReward();
        }

        private void OpenChest()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] OpenChest - OK", GetType().Name);
            }

            // Uses the same first-entry lookup as the reward handler; a null entry skips opening.
            var chestInformer = QuestChestKeeper.ChestInformerList[0];

            if (chestInformer == null)
            {
                return;
            }

            var chestController = ChestManager.GetChestController(chestInformer.ID);

            chestController.OpenChest();
        }
    }
}
