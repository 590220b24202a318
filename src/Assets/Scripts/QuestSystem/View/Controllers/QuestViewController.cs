/*
 * Coordinates the quest and chest UI on the menu map. The constructor builds one sub-controller
 * per window or on-map element through QuestFactory and ChestFactory, then subscribes to global
 * event messages and to the sub-controllers' own events. A CheckEventStateMessage, received
 * directly or triggered by a condition quest start, drives the main path: in the menu scene it
 * either shows the locked-quest teaser, or binds the chest button and then the quest windows and
 * buttons using informers fetched fresh through getter delegates. Chest progress runs as a chain
 * of animation callbacks (pulse, then hide, then reward window), and user actions surface as the
 * three public Need events. Dispose removes every subscription the constructor made.
 */
using System;
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.Chests.View;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.EventNotificationSystem.EventMessage;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.QuestSystem.StaticData;
using Assets.Scripts.QuestSystem.Factory;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.Controllers;
using Assets.Scripts.QuestSystem.View.View;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.View.Map;
using QuestSystem.EventMessage;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    /// <summary>
    /// Each IHandleEventMessage interface pairs with one Handle overload below, one Subscribe call
    /// in SubscribeToEventNotificationSystem and one Unsubscribe call in
    /// UnsubscribeFromEventNotificationSystem; a new message type needs all four.
    /// </summary>
    public class QuestViewController : IQuestViewController,
        IHandleEventMessage<ChainQuestRewardEventMessage>,
        IHandleEventMessage<ConditionQuestStartEventMessage>,
        IHandleEventMessage<QuestCompleteMessage>,
        IHandleEventMessage<SceneLoadStartMessage>,
        IHandleEventMessage<CheckEventStateMessage>,
        IDisposable
    {
        /// <summary>
        /// Informer sources are invoked at each use rather than cached, so every Init step binds
        /// whatever informer is current at that moment; a getter may return null, which the
        /// CheckEventStateMessage handler checks for the chest and parental informers.
        /// </summary>
        private readonly Func<IChestInformer> _chestInformerGetter;
        private readonly Func<IParentalQuestInformer> _parentalQuestInformerGetter;
        private readonly Func<IChainQuestInformer> _chainQuestInformerGetter;
        /// <summary>
        /// Answers whether any quest is locked and supplies the first unlock data, whose
        /// UnlockLevel feeds the early news window title and the on-map quest button.
        /// </summary>
        private readonly IQuestTriggerDataInformer _questTriggerDataInformer;

        /// <summary>
        /// Gates the Debug logging; as a bool field it starts false, so these logs stay silent
        /// unless it is set.
        /// </summary>
        private bool _enableLog;

        /// <summary>
        /// Raised after the quest icon pulse animation ends; that pulse starts only when the chain
        /// quest reports IsReadyToApplyQuestReward during MainQuestViewProcess.
        /// </summary>
        public event Action NeedGetChainQuestRewardEvent;
        /// <summary>
        /// Forwarded unchanged from the chest reward window's claim button click.
        /// </summary>
        public event Action NeedGetChestRewardEvent;
        /// <summary>
        /// Forwarded unchanged from the reward window's chest-open event.
        /// </summary>
        public event Action NeedOpenChestEvent;

        /// <summary>
        /// Sub-controllers are created once in the constructor and never replaced, since their
        /// setters are private and no other member assigns them.
        /// </summary>
        public IQuestNewsController QuestNewsController { get; private set; }
        public IQuestViewOnLocationController ViewOnLocationController { get; private set; }
        public IQuestObjectiveHintController QuestObjectiveHintController { get; private set; }
        public IInternetConnectionErrorPopupController InternetConnectionErrorPopupController { get; private set; }
        public IQuestWindowController QuestWindowController { get; private set; }
        public IQuestLoseWindowController QuestLoseWindowController { get; private set; }
        /// <summary>
        /// The only sub-controller built by ChestFactory; every other one comes from QuestFactory.
        /// </summary>
        public IChestRewardWindowController RewardWindowController { get; private set; }
        public IQuestEarlyNewsWindowController QuestEarlyNewsWindowController { get; private set; }

        /// <summary>
        /// The constructor is private, so this is the only way to build the controller; the
        /// instance is fully created and subscribed before it is returned as the interface type.
        /// </summary>
        public static IQuestViewController Create(Func<IChestInformer> chestInformerGetter,
            Func<IParentalQuestInformer> parentalQuestInformerGetter, Func<IChainQuestInformer> chainQuestInformerGetter,
            IQuestTriggerDataInformer questTriggerDataInformer)
        {
            var controller = new QuestViewController(chestInformerGetter, parentalQuestInformerGetter,
                chainQuestInformerGetter, questTriggerDataInformer);
            return controller;
        }

        private QuestViewController(Func<IChestInformer> chestInformerGetter,
            Func<IParentalQuestInformer> parentalQuestInformerGetter, Func<IChainQuestInformer> chainQuestInformerGetter,
            IQuestTriggerDataInformer questTriggerDataInformer)
        {
            _chestInformerGetter = chestInformerGetter;
            _parentalQuestInformerGetter = parentalQuestInformerGetter;
            _chainQuestInformerGetter = chainQuestInformerGetter;
            _questTriggerDataInformer = questTriggerDataInformer;

            // Creation order matters: CreateViewOnLocationController passes QuestWindowController
            // and QuestEarlyNewsWindowController on, so both must already exist or null would be
            // handed over.
            CreateQuestNewsController();
            CreateQuestWindowController();
            CreateInternetConnectionErrorPopupController();
            CreateQuestEarlyNewsWindowController();
            CreateViewOnLocationController();
            CreateQuestObjectiveHintController();
            CreateQuestLoseWindowController();
            CreateChestRewardWindowController();
            InitObjectiveSpriteHolder();

            // Subscriptions come after all Create calls because each Subscribe method dereferences
            // the sub-controllers it hooks into.
            SubscribeToEventNotificationSystem();
            SubscribeToQuestNewsEvents();
            SubscribeToQuestWindowEvents();
            SubscribeToViewOnLocationControllerEvents();
            SubscribeToChestRewardEvents();
        }

        /// <summary>
        /// Construction does all the setup; this interface member does nothing.
        /// </summary>
        public void Init()
        {
        }

        public void Handle(object sender, ConditionQuestStartEventMessage eventMessage)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] Handle ConditionQuestStartEventMessage: {1}, type: {2}", GetType().Name, eventMessage.QuestName);

            // The CheckEventStateMessage handler reads NavigationManager.Instance without checking
            // Exist, so the existence check is made here before delegating.
            if (PermanentSingleton<NavigationManager>.Exist == false)
                return;

            // Runs the same logic as a received CheckEventStateMessage by calling that overload
            // directly with a new message, not by publishing it through the notification system.
            Handle(this, new CheckEventStateMessage());
        }

        public void Handle(object sender, CheckEventStateMessage eventMessage)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] Handle CheckEventStateMessage, scene type: {1}", GetType().Name,
                    PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene);

            // Everything below runs only in the menu scene; in any other scene the quest UI is
            // left untouched.
            if (PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene != TypeScenes.menu)
            {
                if (_enableLog)
                    Debug.LogFormat("[{0}] Handle SceneLoadCompleteMessage, wrong scene - RETURN", GetType().Name);
                return;
            }

            // A locked quest takes precedence: the teaser path runs, and neither the chest nor the
            // quest windows are set up on this check.
            if (_questTriggerDataInformer.IsAnyQuestLocked())
            {
                QuestLockProcess();
                if (_enableLog)
                    Debug.LogFormat("[{0}] Handle IsAnyQuestLocked = true - RETURN", GetType().Name);
                return;
            }

            // The chest is handled before the parental quest and independently of it, so the chest
            // button is prepared even when no parental quest exists.
            var chestInformer = _chestInformerGetter.Invoke();
            if (chestInformer != null)
            {
                MainChestViewProcess(chestInformer);
            }

            var parentalQuestInformer = _parentalQuestInformerGetter.Invoke();
            if (parentalQuestInformer == null)
            {
                if (_enableLog)
                    Debug.LogFormat("[{0}] Handle parentalQuestInformer = null - RETURN", GetType().Name);
                return;
            }

            MainQuestViewProcess(parentalQuestInformer);
        }

        public void Handle(object sender, SceneLoadStartMessage eventMessage)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] Handle SceneLoadStartMessage: {1}", GetType().Name, eventMessage.SceneName);

            // Releases the views of only these three sub-controllers when any scene starts
            // loading; the next menu-scene check binds them again through the Init helpers.
            QuestNewsController.DisposeView();
            ViewOnLocationController.DisposeView();
            QuestWindowController.DisposeView();
        }

        public void Handle(object sender, ChainQuestRewardEventMessage eventMessage)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] Handle ChainQuestRewardEventMessage: {1}", GetType().Name, eventMessage.IsUsed);

            // First link of the chest chain: when this pulse ends,
            // OnChestIconPulseAnimationEndHandler runs UpdateChestBehaviour, which picks the next
            // step from the chest state.
            StartChestPulseAnimation();
        }

        public void Handle(object sender, QuestCompleteMessage eventMessage)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] Handle QuestCompleteMessage: {1}", GetType().Name, eventMessage.QuestName);

            QuestCompleteMessageHandler();
        }

        public void Dispose()
        {
            // Removes the handlers added by the five Subscribe methods in the constructor; the
            // order of removal does not depend on the order of subscription.
            UnsubscribeFromChestEvents();
            UnsubscribeFromEventNotificationSystem();
            UnsubscribeFromQuestNewsEvents();
            UnsubscribeFromQuestWindowEvents();
            UnsubscribeFromViewOnLocationControllerEvents();
        }

        /// <summary>
        /// Binds the quest window (on a map load the chest is handled before the quest, so it may not
        /// be bound yet) and hides its current objectives, then rebinds it to fresh informers and shows
        /// it in its "QuestComplete" mode, and points the hint controller at the current chain
        /// quest.
        /// </summary>
        private void ShowUpdatedChainQuestObjectives()
        {
            InitQuestWindowInformers();
            InitQuestWindow();
            QuestWindowController.HideObjectives();
            UpdateQuestWindowObjectives();
            InitQuestObjectiveHintInformers();
        }
        
        private void MainQuestViewProcess(IParentalQuestInformer parentalQuestInformer)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] MainQuestViewProcess: {1}, {2}", GetType().Name, parentalQuestInformer.CompleteReason,
                    parentalQuestInformer.ParentalQuestStates.Value);

            // Case trace: Closed returns with nothing shown; Completed with TimeIsUp shows the
            // lose window and returns; Completed for any other reason, and every other state,
            // falls through to the chain quest setup below.
            var parentalQuestState = parentalQuestInformer.ParentalQuestStates.Value;
            switch (parentalQuestState)
            {
                case QuestStates.Closed:
                    return;
                case QuestStates.Completed:
                    if (parentalQuestInformer.CompleteReason.Value == QuestCompleteReason.TimeIsUp)
                    {
                        InitQuestLoseWindowInformers();
                        InitQuestLoseWindow();

                        // The quest window is hidden before the lose window is shown, and the
                        // on-map buttons are disabled.
                        QuestWindowController.HideWindow(false);
                        QuestLoseWindowController.ShowWindow();

                        ViewOnLocationController.DisableButtons();

                        return;
                    }

                    break;
            }

            // Without a chain quest nothing is bound or shown, even though the parental quest is
            // active.
            var chainQuestInformer = _chainQuestInformerGetter.Invoke();
            if (chainQuestInformer == null)
                return;

            // The reward flag is read before the Init calls below, and it alone decides which of
            // the two display branches runs.
            var isReadyToApplyQuestReward = chainQuestInformer.IsReadyToApplyQuestReward;

            InitQuestNewsInformers();
            InitQuestNewsWindow();

            InitQuestWindowInformers();
            InitQuestWindow();

            // PrepareViewOnLocation may already have run in MainChestViewProcess during this same
            // check; running it again rebinds the on-map view with informers fetched once more.
            PrepareViewOnLocation();
            
            InitQuestObjectiveHintInformers();
            InitMapView();
            InitInternetConnectionErrorPopup();

            // Ready: buttons are shown with true and the quest icon pulses, which leads to
            // NeedGetChainQuestRewardEvent when the pulse ends. Not ready: the news window and the
            // quest window in its QuestNews mode are shown, and buttons are shown with false.
            if (isReadyToApplyQuestReward)
            {
                ViewOnLocationController.ShowButtons(true);
                StartQuestPulseAnimation();
            }
            else
            {
                QuestNewsController.ShowWindow();
                QuestWindowController.ShowWindow(false, "QuestNews");
                ViewOnLocationController.ShowButtons(false);
            }
        }

        private void MainChestViewProcess(IChestInformer chestInformer)
        {
            var chestState = chestInformer.State.Value;
            // Done chests get no button or behaviour; every other state shows the chest button
            // and runs UpdateChestBehaviour.
            if (chestState is ChestState.Done)
            {
                return;
            }
            
            PrepareViewOnLocation();
            ViewOnLocationController.ShowChestButton();
            // UpdateChestBehaviour fetches the chest informer again through the getter instead of
            // using the one passed in here.
            UpdateChestBehaviour();
        }

        private void QuestLockProcess()
        {
            // Binds the early news window before setting its title, then binds the on-map view
            // without refreshing its informers (unlike PrepareViewOnLocation) and gives it the
            // unlock level before showing the quest button.
            InitQuestEarlyWindow();
            InitQuestEarlyWindowController();
            InitViewOnLocation();
            InitQuestUnlockData();
            ViewOnLocationController.ShowQuestButton(true);
        }

        private void PrepareViewOnLocation()
        {
            InitViewOnLocationInformers();
            InitViewOnLocation();
        }
        
        private void CreateQuestNewsController()
        {
            QuestNewsController = QuestFactory.Controllers.CreateQuestNewsController();
        }

        private void CreateViewOnLocationController()
        {
            ViewOnLocationController = QuestFactory.Controllers.CreateViewOnLocationController(QuestWindowController, QuestEarlyNewsWindowController);
        }

        private void CreateQuestWindowController()
        {
            QuestWindowController = QuestFactory.Controllers.CreateQuestWindowController();
        }

        private void CreateQuestObjectiveHintController()
        {
            QuestObjectiveHintController = QuestFactory.Controllers.CreaQuestObjectiveHintController();
        }

        private void CreateQuestLoseWindowController()
        {
            QuestLoseWindowController = QuestFactory.Controllers.CreateLoseWindowController();
        }

        private void CreateInternetConnectionErrorPopupController()
        {
            InternetConnectionErrorPopupController = QuestFactory.Controllers.CreateInternetConnectionErrorPopupController();
        }
        
        private void CreateChestRewardWindowController()
        {
            RewardWindowController = ChestFactory.Controllers.CreateRewardWindowController();
        }
        
        private void CreateQuestEarlyNewsWindowController()
        {
            QuestEarlyNewsWindowController = QuestFactory.Controllers.CreateQuestEarlyNewsWindowController();
        }

        private void InitViewOnLocationInformers()
        {
            // Argument order differs between these Init calls: parental then chest here, but chest
            // then parental for the news controller below.
            ViewOnLocationController.InitInformers(_parentalQuestInformerGetter.Invoke(), _chestInformerGetter.Invoke());
        }

        private void InitQuestNewsInformers()
        {
            QuestNewsController.InitInformers(_chestInformerGetter.Invoke(), _parentalQuestInformerGetter.Invoke());
        }

        private void InitQuestWindowInformers()
        {
            QuestWindowController.InitInformers(_parentalQuestInformerGetter.Invoke(), _chainQuestInformerGetter.Invoke());
        }

        private void InitQuestObjectiveHintInformers()
        {
            QuestObjectiveHintController.InitChainQuestInformer(_chainQuestInformerGetter.Invoke());
        }

        private void InitQuestLoseWindowInformers()
        {
            QuestLoseWindowController.InitInformer(_parentalQuestInformerGetter.Invoke());
        }

        private void InitRewardWindowControllers()
        {
            // Converts the chest informer's rewards into the list form the reward window takes;
            // this runs from OnChestHideAnimationEndHandler before the window view is bound.
            var chestInformer = _chestInformerGetter.Invoke();
            var chestRewards = ChestRewardToBaseConverter.ConvertToList(chestInformer.Rewards);

            RewardWindowController.InitRewards(chestRewards);
        }

        private void InitQuestEarlyWindowController()
        {
            // With no unlock data the title is left as it was.
            var questTriggerData = _questTriggerDataInformer.GetFirstUnlockData();

            if (questTriggerData == null)
            {
                return;
            }
            
            QuestEarlyNewsWindowController.InitTitle(questTriggerData.UnlockLevel);
        }
        
        private void InitQuestNewsWindow()
        {
            // Like the other view-binding helpers, this returns quietly when no UIController
            // exists and logs a missing view only when logging is enabled.
            if (Singleton<UIController>.Exist == false)
                return;

            var view = Singleton<UIController>.Instance.Get<QuestNewsWindow>();
            if (view == null)
            {
                if (_enableLog)
                    Debug.LogErrorFormat("[{0}] InitQuestNewsWindow: QuestNewsWindow can't find", GetType().Name);
                return;
            }

            QuestNewsController.InitWindow(view);
        }

        private void InitViewOnLocation()
        {
            if (Singleton<UIController>.Exist == false)
                return;

            var viewOnLocation = Singleton<UIController>.Instance.Get<QuestViewOnLocation>();
            if (viewOnLocation == null)
            {
                if (_enableLog)
                    Debug.LogErrorFormat("[{0}] InitViewOnLocation: viewOnLocation can't find", GetType().Name);
                return;
            }

            ViewOnLocationController.InitView(viewOnLocation);
        }

        private void InitQuestWindow()
        {
            if (Singleton<UIController>.Exist == false)
                return;

            var window = Singleton<UIController>.Instance.Get<QuestWindowView>();
            if (window == null)
            {
                if (_enableLog)
                    Debug.LogErrorFormat("[{0}] InitQuestWindow: QuestWindowView can't find", GetType().Name);
                return;
            }

            QuestWindowController.InitWindow(window);
        }

        private void InitMapView()
        {
            if (Singleton<UIController>.Exist == false)
                return;

            var mapView = Singleton<UIController>.Instance.Get<MapView>();
            if (mapView == null)
            {
                // Unlike the other view-binding helpers, a missing MapView is logged even when
                // _enableLog is false.
                Debug.LogErrorFormat("[{0}] InitMapView: MapView can't find", GetType().Name);
                return;
            }
            QuestObjectiveHintController.InitMapView(mapView);
        }

        private void InitQuestLoseWindow()
        {
            if (Singleton<UIController>.Exist == false)
                return;

            var window = Singleton<UIController>.Instance.Get<QuestLoseWindow>();
            if (window == null)
            {
                if (_enableLog)
                    Debug.LogErrorFormat("[{0}] InitQuestLoseWindow: QuestLoseWindow can't find", GetType().Name);
                return;
            }

            QuestLoseWindowController.InitWindow(window);
        }

        private void InitInternetConnectionErrorPopup()
        {
            if (Singleton<UIController>.Exist == false)
                return;

            var internetConnectionErrorPopup = Singleton<UIController>.Instance.Get<InternetConnectionErrorPopup>();
            if (internetConnectionErrorPopup == null)
            {
                if (_enableLog)
                    Debug.LogErrorFormat("[{0}] InitInternetConnectionErrorPopup: internetConnectionErrorPopup can't find", GetType().Name);
                return;
            }

            InternetConnectionErrorPopupController.InitWindow(internetConnectionErrorPopup);
        }
        
        private void InitObjectiveSpriteHolder()
        {
            // Called statically from the constructor before any subscription, so the sprite holder
            // is set up before any handler can show an objective hint.
            ObjectiveHintSpriteHolder.Init();
        }

        private void InitChestRewardWindow()
        {
            if (Singleton<UIController>.Exist == false)
                return;

            var window = Singleton<UIController>.Instance.Get<ChestRewardWindow>();
            if (window == null)
            {
                if (_enableLog)
                    Debug.LogErrorFormat("[{0}] InitChestRewardWindow: ChestRewardWindow can't find", GetType().Name);
                return;
            }

            RewardWindowController.InitWindow(window);
        }

        private void InitQuestEarlyWindow()
        {
            if (Singleton<UIController>.Exist == false)
                return;

            var window = Singleton<UIController>.Instance.Get<QuestEarlyNewsWindow>();
            if (window == null)
            {
                if (_enableLog)
                    Debug.LogErrorFormat("[{0}] InitQuestEarlyWindow: QuestEarlyNewsWindow can't find", GetType().Name);
                return;
            }

            QuestEarlyNewsWindowController.InitWindow(window);
        }

        private void InitQuestUnlockData()
        {
            // Same lookup as InitQuestEarlyWindowController; with no unlock data the on-map view
            // keeps whatever unlock level it had.
            var questTriggerData = _questTriggerDataInformer.GetFirstUnlockData();

            if (questTriggerData == null)
            {
                return;
            }
            
            ViewOnLocationController.InitUnlockLevel(questTriggerData.UnlockLevel);
        }

        private void SubscribeToEventNotificationSystem()
        {
            // The global notification system carries all five message types, and
            // UnsubscribeFromEventNotificationSystem mirrors this list one to one.
            IEventNotificationSafe eventNotification = EventNotificationSystem.EventNotificationSystem.Global;
            eventNotification.Subscribe<SceneLoadStartMessage>(this);
            eventNotification.Subscribe<ChainQuestRewardEventMessage>(this);
            eventNotification.Subscribe<CheckEventStateMessage>(this);
            eventNotification.Subscribe<QuestCompleteMessage>(this);
            eventNotification.Subscribe<ConditionQuestStartEventMessage>(this);
        }

        private void UnsubscribeFromEventNotificationSystem()
        {
            IEventNotificationSafe eventNotification = EventNotificationSystem.EventNotificationSystem.Global;
            eventNotification.Unsubscribe<SceneLoadStartMessage>(this);
            eventNotification.Unsubscribe<ChainQuestRewardEventMessage>(this);
            eventNotification.Unsubscribe<CheckEventStateMessage>(this);
            eventNotification.Unsubscribe<QuestCompleteMessage>(this);
            eventNotification.Unsubscribe<ConditionQuestStartEventMessage>(this);
        }

        private void SubscribeToQuestNewsEvents()
        {
            QuestNewsController.NewsWindowHideEvent += QuestNewsWindowHideHandler;
        }

        private void UnsubscribeFromQuestNewsEvents()
        {
            QuestNewsController.NewsWindowHideEvent -= QuestNewsWindowHideHandler;
        }

        private void SubscribeToQuestWindowEvents()
        {
            QuestWindowController.ShowObjectiveInfoEvent += ShowObjectiveInfoHandler;
            QuestWindowController.QuestWindowHideEvent += QuestWindowHideHandler;
        }

        private void UnsubscribeFromQuestWindowEvents()
        {
            QuestWindowController.ShowObjectiveInfoEvent -= ShowObjectiveInfoHandler;
            QuestWindowController.QuestWindowHideEvent -= QuestWindowHideHandler;
        }

        private void SubscribeToChestRewardEvents()
        {
            // The reward window's two events are passed straight through to this controller's
            // public events.
            RewardWindowController.OnClaimRewardButtonClickEvent += RaiseNeedGetChestRewardEvent;
            RewardWindowController.OnChestOpenEvent += RaiseNeedOpenChestEvent;
        }
        
        private void UnsubscribeFromChestEvents()
        {
            RewardWindowController.OnClaimRewardButtonClickEvent -= RaiseNeedGetChestRewardEvent;
            RewardWindowController.OnChestOpenEvent -= RaiseNeedOpenChestEvent;
        }
        
        private void ShowObjectiveInfoHandler(IQuestObjectiveInformer questObjectiveInformer)
        {
            // Показываем окно с инфой о заказанном типе заказе
            if (_enableLog)
                Debug.LogFormat("[{0}] ShowObjectiveInfoHandler - OK, objectiveType: {1}, param: {2}", GetType().Name,
                    questObjectiveInformer.ObjectiveType, questObjectiveInformer.AdditionalParameter);

            // The quest window is hidden and the on-map buttons reset before the hint for the
            // chosen objective is shown.
            QuestWindowController.HideWindow(false);
            ViewOnLocationController.ShowButtons(false);

            QuestObjectiveHintController.ShowObjectiveHint(questObjectiveInformer);
        }
        
        private void QuestWindowHideHandler()
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] ShowObjectiveInfoHandler - OK", GetType().Name);

            // Closing the quest window restores the on-map buttons and calls ShowAll on the hint
            // controller.
            ViewOnLocationController.ShowButtons(false);
            QuestObjectiveHintController.ShowAll();
        }
        
        private void QuestNewsWindowHideHandler()
        {
            // After the news window hides, the quest window opens in its QuestNews mode, the same
            // call MainQuestViewProcess makes in its not-ready branch.
            QuestWindowController.ShowWindow(false, "QuestNews");
        }

        private void RaiseNeedGetChainQuestRewardEvent()
        {
            // Null-conditional invoke: with no subscribers nothing happens; the same holds for the
            // two Raise methods below.
            NeedGetChainQuestRewardEvent?.Invoke();
        }
        
        private void RaiseNeedGetChestRewardEvent()
        {
            NeedGetChestRewardEvent?.Invoke();
        }
        
        private void RaiseNeedOpenChestEvent()
        {
            NeedOpenChestEvent?.Invoke();
        }

        private void UpdateQuestWindowObjectives()
        {
            InitQuestWindowInformers();
            InitQuestWindow();
            
            QuestWindowController.ShowWindow(true, "QuestComplete");
        }

        private void SubscribeToViewOnLocationControllerEvents()
        {
            // Unsubscribing first means a repeated call leaves one copy of each handler instead of
            // two.
            UnsubscribeFromViewOnLocationControllerEvents();
            ViewOnLocationController.OnChestIconPulseAnimationEndEvent += OnChestIconPulseAnimationEndHandler;
            ViewOnLocationController.OnQuestIconPulseAnimationEndEvent += OnQuestIconPulseAnimationEndHandler;
            ViewOnLocationController.OnChestHideAnimationEndEvent += OnChestHideAnimationEndHandler;
        }

        private void UnsubscribeFromViewOnLocationControllerEvents()
        {
            ViewOnLocationController.OnChestIconPulseAnimationEndEvent -= OnChestIconPulseAnimationEndHandler;
            ViewOnLocationController.OnQuestIconPulseAnimationEndEvent -= OnQuestIconPulseAnimationEndHandler;
            ViewOnLocationController.OnChestHideAnimationEndEvent -= OnChestHideAnimationEndHandler;
        }

        private void OnChestIconPulseAnimationEndHandler()
        {
            // The chest state is read again when the pulse ends, so the branch taken reflects any
            // change made while the animation played.
            UpdateChestBehaviour();
        }

        private void UpdateChestBehaviour()
        {
            var chestInformer = _chestInformerGetter.Invoke();
            
            // Closed: the chest stays and the quest window shows updated chain quest objectives.
            // ReadyToOpen or ReadyToApplyReward: the quest button hides and the chest hide
            // animation starts, whose end opens the reward window. Any other state does nothing.
            switch (chestInformer.State.Value)
            {
                case ChestState.Closed:
                    ShowUpdatedChainQuestObjectives();
                    
                    break;
                case ChestState.ReadyToOpen:
                case ChestState.ReadyToApplyReward:
                {
                    ViewOnLocationController.HideQuestButton();
                    StartChestHideAnimation();
                
                    break;
                }
            }
        }

        private void OnQuestIconPulseAnimationEndHandler()
        {
            // The end of the quest pulse is the only trigger for NeedGetChainQuestRewardEvent in
            // this class.
            RaiseNeedGetChainQuestRewardEvent();
        }

        private void StartQuestPulseAnimation()
        {
            ViewOnLocationController.StartQuestIconPulseAnimation();
        }
        
        private void StartChestPulseAnimation()
        {
            ViewOnLocationController.StartChestIconPulseAnimation();
        }
        
        private void StartChestHideAnimation()
        {
            ViewOnLocationController.StartChestHideAnimation();
        }
        
        private void OnChestHideAnimationEndHandler()
        {
            // Last link of the chest chain: rewards are loaded into the controller first, then the
            // view is bound, then the window is shown.
            InitRewardWindowControllers();
            
            InitChestRewardWindow();
            
            RewardWindowController.ShowWindow();
        }
        
        private void QuestCompleteMessageHandler()
        {
            // Only the quest button changes on completion; the windows stay as they are.
            ViewOnLocationController.HideQuestButton();
        }
    }
}
