/*
 * Unity component that lets a developer drive the quest, chest and trigger managers by hand from
 * the Inspector context menu. Its entries create each manager through its factory, initialize it,
 * and post event messages on the global event notification system: quest start, bird collection,
 * level progress, tutorial start, trigger start and ruby change. The quest manager is built from
 * whatever _chestManager holds at that moment, so Create Chest Manager should run before Create
 * QuestManager. Application pause and quit pause each manager that has been created so far.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Model.Game.Birds;
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.QuestSystem.Factory;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TriggerSystems.EventMessage;
using Assets.Scripts.TriggerSystems.Factory;
using Assets.Scripts.TutorialSystem.EventMessage;
using UnityEngine;
using UnityEngine.SceneManagement;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace Assets.Scripts.QuestSystem.Tests
{
    public class QuestManagerTest : MonoBehaviour
    {
        /// <summary>
        /// Quest name sent in the ConditionQuestStartEventMessage posted by
        /// PostStartParentalQuestMessage.
        /// </summary>
        private const string FIRST_QUEST_NAME = "FirstEventQuest";
        /// <summary>
        /// Trigger id sent by PostStartTriggerEventMessage.
        /// </summary>
        private const string FIRST_QUEST_TRIGGER = "FirstEventQuestTrigger";
        /// <summary>
        /// Tutorial ids sent by the two Post Start First Event Quest Tutorial entries.
        /// </summary>
        private const string FIRST_QUEST_TUTORIAL_1 = "FirstEventQuestTutorial_1";
        private const string FIRST_QUEST_TUTORIAL_2 = "FirstEventQuestTutorial_2";

        /// <summary>
        /// These manager references stay null until the matching Create or Init entry runs; the
        /// pause helpers skip any that are still null.
        /// </summary>
        private IQuestManager _questManager;
        private IParentalQuestController _currentParentalQuest;
        private IChestManager _chestManager;
        private ITriggerManager _triggerManager;

        /// <summary>
        /// Count carried by every bird collection message, so each click reports 10 birds of one
        /// kind.
        /// </summary>
        private const int DEFAULT_BIRD_COUNT = 10;

        /// <summary>
        /// Chest ids that OpenChest and ApplyChestReward look up; an id for which the chest manager
        /// returns no controller is skipped.
        /// </summary>
        private readonly string[] _chestIDs =
            {"QuestEventChest_01", "QuestEventChest_02" };

        /// <summary>
        /// Initializes ChestDataBase once, when the component starts.
        /// </summary>
        private void Start()
        {
            ChestDataBase.Init();
        }

        private void Update()
        {

        }

        /// <summary>
        /// The listener added here is removed in OnDisable, so the global registry holds no handler
        /// while the component is disabled.
        /// </summary>
        private void OnEnable()
        {
            GEvents.AddListener<ChangeShowLoading>(OnShowViewLoading);
        }
        private void OnShowViewLoading(ChangeShowLoading e)
        {
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<ChangeShowLoading>(OnShowViewLoading);
        }

        /// <summary>
        /// The pause flag is not checked, so the managers are paused both when the app goes to the
        /// background and when it returns.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            PauseQuestManager();
            PauseChestManager();
            PauseTriggerManager();
        }

        /// <summary>
        /// Quitting pauses the same three managers in the same order as a pause.
        /// </summary>
        private void OnApplicationQuit()
        {
            PauseQuestManager();
            PauseChestManager();
            PauseTriggerManager();
        }

        /// <summary>
        /// The null check lets pause and quit run before this manager has been created from the
        /// menu.
        /// </summary>
        private void PauseQuestManager()
        {
            if (_questManager != null)
            {
                _questManager.Pause();
            }
        }

        private void PauseChestManager()
        {
            if (_chestManager != null)
            {
                _chestManager.Pause();
            }
        }

        private void PauseTriggerManager()
        {
            if (_triggerManager != null)
            {
                _triggerManager.Pause();
            }
        }

        /// <summary>
        /// Asks the chest factory for a new manager and replaces any earlier reference.
        /// </summary>
        [ContextMenu("Create Chest Manager")]
        private void CreateChetManager()
        {
            Debug.LogFormat("[QuestManagerTest] CreateChetManager - OK");

            _chestManager = ChestFactory.Controllers.CreateManager();
        }

        /// <summary>
        /// Passes the current _chestManager into the factory, so a chest manager created beforehand
        /// is the one this quest manager gets.
        /// </summary>
        [ContextMenu("Create QuestManager")]
        private void CreateQuestManager()
        {
            Debug.LogFormat("[QuestManagerTest] CreateQuestManager - OK");

            _questManager = QuestFactory.Controllers.CreateQuestManager(_chestManager);
        }

        [ContextMenu("Create TriggerManager")]
        private void CreateTriggerManager()
        {
            Debug.LogFormat("[QuestManagerTest] CreateTriggerManager - OK");

            _triggerManager = TriggerFactory.Controllers.CreateTriggerManager();
        }

        /// <summary>
        /// Creates the quest manager on demand, then calls Init only when IsParentalStorageExist is
        /// true; otherwise the manager stays created but not initialized.
        /// </summary>
        [ContextMenu("Init Quest Manager")]
        private void InitQuestManager()
        {
            Debug.LogFormat("[QuestManagerTest] InitQuestManager - OK");

            if (_questManager == null)
            {
                CreateQuestManager();
            }

            if (_questManager.IsParentalStorageExist)
            {
                _questManager.Init();    
            }
        }

        /// <summary>
        /// Same pattern as the quest manager: create on demand, then Init only when
        /// IsChestStorageExist is true.
        /// </summary>
        [ContextMenu("Init Chest Manager")]
        private void InitChestManager()
        {
            Debug.LogFormat("[QuestManagerTest] InitChestManager - OK");

            if (_chestManager == null)
            {
                CreateChetManager();
            }

            if (_chestManager.IsChestStorageExist)
            {
                _chestManager.Init();
            }
        }

        /// <summary>
        /// Unlike the other two init entries, Init is called with no storage check and nothing is
        /// logged.
        /// </summary>
        [ContextMenu("Init Trigger Manager")]
        private void InitTriggerManager()
        {
            if (_triggerManager == null)
            {
                CreateTriggerManager();
            }

            _triggerManager.Init();
        }

        [ContextMenu("Post Start Parental Quest Message")]
        private void PostStartParentalQuestMessage()
        {
            Debug.LogFormat("[QuestManagerTest] PostStartParentalQuestMessage - OK");

            // Every post entry below sends through this global poster, with this component as the
            // sender.
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new ConditionQuestStartEventMessage(FIRST_QUEST_NAME));
        }


        /// <summary>
        /// Reads CurrentChainQuest from the quest manager's QuestController and logs its ToString,
        /// so the quest manager must already exist.
        /// </summary>
        [ContextMenu("Get ChainReward Info")]
        private void GetChainRewardInfo()
        {
            IChainQuestController chainQuest = _questManager.QuestController.CurrentChainQuest;
            Debug.LogFormat("[QuestManagerTest] GetChainRewardInfo - OK, currentChain: {0}", chainQuest.ToString());
        }

        [ContextMenu("Get Main Chest Info")]
        private void GetChestManagerInfo()
        {
            Debug.LogFormat("[QuestManagerTest] GetMainChestInfo - OK, chestController: {0}", _chestManager.ToString());
        }

        /// <summary>
        /// Applies the reward of the chain quest that is current at the moment of the click.
        /// </summary>
        [ContextMenu("Apply Chain Quest Reward")]
        private void ApplyChainQuestReward()
        {
            IChainQuestController chainQuest = _questManager.QuestController.CurrentChainQuest;
            chainQuest.ApplyReward();
            Debug.LogFormat("[QuestManagerTest] ApplyChainQuestReward - OK");
        }

        /// <summary>
        /// For each id in _chestIDs, fetches its controller and opens the chest; ids without a
        /// controller are passed over.
        /// </summary>
        [ContextMenu("Open Chest")]
        private void OpenChest()
        {
            foreach (string chestID in _chestIDs)
            {
                IChestController currentChestController = _chestManager.GetChestController(chestID);
                if (currentChestController != null)
                {
                    currentChestController.OpenChest();
                }
            }

            Debug.LogFormat("[QuestManagerTest] OpenChest - OK");
        }

        /// <summary>
        /// Same lookup loop as OpenChest, but applies each found chest's reward.
        /// </summary>
        [ContextMenu("Apply Chest Reward")]
        private void ApplyChestReward()
        {
            foreach (string chestID in _chestIDs)
            {
                IChestController currentChestController = _chestManager.GetChestController(chestID);
                if (currentChestController != null)
                {
                    currentChestController.ApplyReward();
                }
            }

            Debug.LogFormat("[QuestManagerTest] ApplyChestReward - OK");
        }

        /// <summary>
        /// Posts a collection of DEFAULT_BIRD_COUNT red birds; the next four entries do the same
        /// for yellow, green, blue and pink.
        /// </summary>
        [ContextMenu("Post Red Bird Event Message")]
        private void PostRedBirdEventMessage()
        {
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new CollectBirdEventMessage(Color.Red, DEFAULT_BIRD_COUNT));

            Debug.LogFormat("[QuestManagerTest] PostRedBirdEventMessage - OK");
        }

        [ContextMenu("Post Yellow Bird Event Message")]
        private void PostYellowBirdEventMessage()
        {
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new CollectBirdEventMessage(Color.Yellow, DEFAULT_BIRD_COUNT));

            Debug.LogFormat("[QuestManagerTest] PostYellowBirdEventMessage - OK");
        }

        [ContextMenu("Post Green Bird Event Message")]
        private void PostGreenBirdEventMessage()
        {
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new CollectBirdEventMessage(Color.Green, DEFAULT_BIRD_COUNT));

            Debug.LogFormat("[QuestManagerTest] PostGreenBirdEventMessage - OK");
        }

        [ContextMenu("Post Blue Bird Event Message")]
        private void PostBlueBirdEventMessage()
        {
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new CollectBirdEventMessage(Color.Blue, DEFAULT_BIRD_COUNT));

            Debug.LogFormat("[QuestManagerTest] PostBlueBirdEventMessage - OK");
        }

        [ContextMenu("Post Pink Bird Event Message")]
        private void PostPinkBirdEventMessage()
        {
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new CollectBirdEventMessage(Color.Pink, DEFAULT_BIRD_COUNT));

            Debug.LogFormat("[QuestManagerTest] PostPinkBirdEventMessage - OK");
        }

        /// <summary>
        /// The electro bird message takes only the count, with no color.
        /// </summary>
        [ContextMenu("Post Electro Bird Event Message")]
        private void PostElectroBirdEventMesage()
        {
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new CollectElectroBirdEventMessage(DEFAULT_BIRD_COUNT));

            Debug.LogFormat("[QuestManagerTest] PostElectroBirdEventMesage - OK");
        }

        [ContextMenu("Post Start Trigger Event Message")]
        private void PostStartTriggerEventMessage()
        {
            Debug.LogFormat("[QuestManagerTest] PostStartTriggerEventMessage - OK");

            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new StartTriggerMessage(FIRST_QUEST_TRIGGER));
        }

        /// <summary>
        /// Posts a progress change for level 5 with the fixed extra arguments 1 and 120; the next
        /// entry sends the same for level 25.
        /// </summary>
        [ContextMenu("Post Level 5 Complete Event Message")]
        private void PostLevel5CompleteMessage()
        {
            Debug.LogFormat("[QuestManagerTest] PostLevel5CompleteMessage - OK");

            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new LevelProgressChangeMessage(5, "Level 5", 1, 120));
        }

        [ContextMenu("Post Level 25 Complete Event Message")]
        private void PostLevel25CompleteMessage()
        {
            Debug.LogFormat("[QuestManagerTest] PostLevel5CompleteMessage - OK");

            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new LevelProgressChangeMessage(25, "Level 25", 1, 120));
        }


        [ContextMenu("Post Start First Event Quest Tutorial 1")]
        private void PostStartFirstEventQuestTutorial1()
        {
            Debug.LogFormat("[QuestManagerTest] PostStartFirstEventQuestTutorial1 - OK");

            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new StartTutorialMessage(FIRST_QUEST_TUTORIAL_1));
        }

        [ContextMenu("Post Start First Event Quest Tutorial 2")]
        private void PostStartFirstEventQuestTutorial2()
        {
            Debug.LogFormat("[QuestManagerTest] PostStartFirstEventQuestTutorial1 - OK");

            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new StartTutorialMessage(FIRST_QUEST_TUTORIAL_2));
        }


        /// <summary>
        /// Builds a scene load complete message for the active scene, taking the scene type from
        /// ApplicationInfo by looking up the scene name.
        /// </summary>
        private void PostStartMenuSceneMessage()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            global::CalveVel.Application.TypeScenes type = global::CalveVel.Application.ApplicationInfo.GetTypeScene(sceneName);
            var messageCD = new Assets.Scripts.EventNotificationSystem.EventMessage.SceneLoadCompleteMessage(sceneName, type);
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, messageCD);
        }

        /// <summary>
        /// Posts a RubyChangeEventMessage with 21 as both arguments.
        /// </summary>
        [ContextMenu("Post Ruby Change Message (21)")]
        private void PostRubyChangeMessage()
        {
            IEventNotificationPoster poster = EventNotificationSystem.EventNotificationSystem.Global;
            poster.Post(this, new RubyChangeEventMessage(21, 21));
        }
    }
}
