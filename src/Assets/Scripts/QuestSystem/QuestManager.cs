/*
 * Runs named quests one at a time from a queue. Start messages from the global event system add
 * new names to the queue. When no quest is running, the next one starts: its static data is loaded
 * from storage, a controller is built by the quest factory, its chests are registered and its
 * completion event is hooked. On completion the name joins the completed list, a completion
 * message is posted and the next queued quest starts. Pause saves the queue, the completed list
 * and the current quest state, and Init restores them.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.QuestSystem.Factory;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.State;
using Assets.Scripts.QuestSystem.StaticData;
using Assets.Scripts.StorageManager;
using BubbleBirds5.ServiceLocator;
using UnityEngine;

namespace Assets.Scripts.QuestSystem
{
	public class QuestManager : IQuestManager, IHandleEventMessage<ConditionQuestStartEventMessage>, IApplicationPauseable
	{
		/// <summary>
		/// Set to InProgress whenever a controller is started or resumed, and to Waiting when
		/// UpdateProgress finds the queue empty; Handle reads it so that a second quest does not
		/// start while one runs.
		/// </summary>
		private QuestManagerState _state;
		private IParentalQuestController _currentParentalQuest;
		private BaseParentalQuestStaticData _currentQuestStaticData;
		private readonly IQuestRewardApplier _questRewardApplier;
		private readonly IChestRegister _chestRegister;

		/// <summary>
		/// Names waiting to start, in arrival order; index 0 starts next. Init may replace this
		/// list with the loaded instance.
		/// </summary>
		private List<string> _questQueue = new List<string>();
		private List<string> _completedQuestList = new List<string>();

		private bool _enableLog = false;

		public IParentalQuestController QuestController => _currentParentalQuest;
		public bool IsParentalStorageExist => IsQuestStorageStateExist();

		/// <summary>
		/// Construction already subscribes to start messages and registers this instance in the
		/// service locator; saved state is applied only by a later Init call.
		/// </summary>
		private QuestManager(IChestRegister chestRegister)
		{
			_state = QuestManagerState.None;
			_questRewardApplier = BaseQuestRewardApplier.Create();
			SubsribeQuestManager();
			_chestRegister = chestRegister;
			ServiceLocator.Register<IQuestManager>(this);
		}

		public static IQuestManager Create(IChestRegister chestRegister)
		{
			IQuestManager questManager = new QuestManager(chestRegister);
			return questManager;
		}

		public void Handle(object sender, ConditionQuestStartEventMessage eventMessage)
		{
			if (_enableLog)
			{
				Debug.LogFormat("[{0}] Handle ConditionQuestStartEventMessage: {1}", GetType().Name, eventMessage.QuestName);
			}
			// A name that is running, completed or already queued is not added again. Example:
			// with "A" running and "B" queued, a message for "B" changes nothing.
			var questNameIsValid = IsNeedToAddQuest(eventMessage.QuestName);
			if (questNameIsValid)
			{
				_questQueue.Add(eventMessage.QuestName);
			}

			// While a quest runs, new names just wait. Otherwise UpdateProgress starts the queue
			// head, which may be a name queued earlier rather than this message's name.
			if (_state == QuestManagerState.InProgress)
			{
				return;
			}

			UpdateProgress();
		}

		public void Pause()
		{
			SaveQuestStorageState();
		}

		/// <summary>
		/// Call after Create. With no saved state (null), the lists stay empty and the state stays
		/// None until a start message arrives.
		/// </summary>
		public void Init()
		{
			QuestStorageState questStorageState = LoadQuestStorageState();
			InitQuestManager(questStorageState);
		}

		public bool IsQuestCompleted(string questName)
		{
			return _completedQuestList.Contains(questName);
		}

		private void InitQuestManager(QuestStorageState state)
		{
			if (state == null) return;

			InitQuestQueue(state.QueueQuest);
			InitCompletedQuestList(state.CompletedQuestList);
			InitParentalQuest(state.CurrentQuestName, state.QuestState);
		}

		/// <summary>
		/// A null saved list keeps the current empty list; otherwise the loaded list object itself
		/// becomes the queue.
		/// </summary>
		private void InitQuestQueue(List<string> questQueueList)
		{
			if (questQueueList != null)
			{
				_questQueue = questQueueList;
			}
		}

		private void InitParentalQuest(string questName, ParentalQuestState parentalQuestState)
		{
			if (parentalQuestState == null)
			{
				return;
			}

			// Only a quest saved in Open state with a name is rebuilt from static data; any
			// other saved state moves straight on to the next queued quest.
			var waitingQuest = parentalQuestState.State == QuestStates.Open && !string.IsNullOrEmpty(questName);
			if (waitingQuest)
			{
				PrepareQuestStaticData(questName);
				PrepareParentalQuestController();
				ChangeQuestManagerState(QuestManagerState.InProgress);
				// The saved progress is applied after the controller is built and subscribed;
				// StartQuest is not called on this resume path, unlike in UpdateProgress.
				InitParentalQuest(parentalQuestState);
			}
			else
			{
				UpdateProgress();
			}
		}

		private void InitCompletedQuestList(List<string> completedQuestList)
		{
			if (completedQuestList != null)
			{
				_completedQuestList = completedQuestList;
			}
		}

		private bool IsNeedToAddQuest(string questName)
		{
			var questNameMatchCurrentQuest = (_currentParentalQuest != null) && questName.Equals(_currentParentalQuest.Name);
			var questNameContainCompletedList = _completedQuestList.Contains(questName);
			var questNameContainInQueue = _questQueue.Contains(questName);
			var questConditionIsCorrect = (!questNameMatchCurrentQuest) && (!questNameContainCompletedList) && (!questNameContainInQueue);
			return questConditionIsCorrect;
		}

		/// <summary>
		/// Takes the head name, removes its first equal entry, and starts it; an empty queue only
		/// switches the state to Waiting.
		/// </summary>
		private void UpdateProgress()
		{
			if (_questQueue.Count > 0)
			{
				string questName = _questQueue[0];
				_questQueue.Remove(questName);

				PrepareQuestStaticData(questName);
				PrepareParentalQuestController();
				ChangeQuestManagerState(QuestManagerState.InProgress);
				_currentParentalQuest.StartQuest();
			}
			else
			{
				ChangeQuestManagerState(QuestManagerState.Waiting);
			}
		}

		/// <summary>
		/// Builds the snapshot written by Pause. The name is empty when no static data was loaded,
		/// and the queue and completed list are the live lists, not copies.
		/// </summary>
		private QuestStorageState GetState()
		{
			var currentQuestName = _currentQuestStaticData != null ? _currentQuestStaticData.Name : string.Empty;
			var questParentalState = _currentParentalQuest != null ? _currentParentalQuest.GetState() : null;

			var questStorageState = new QuestStorageState();
			questStorageState.CurrentQuestName = currentQuestName;
			questStorageState.QueueQuest = _questQueue;
			questStorageState.CompletedQuestList = _completedQuestList;
			questStorageState.QuestState = questParentalState;
			return questStorageState;
		}

		/// <summary>
		/// Unsubscribes before anything else, so the finished controller no longer reaches this
		/// handler. It then records and announces the name and starts the next quest, which
		/// replaces the current controller.
		/// </summary>
		private void OnParentalQuestCompletedHandler(IParentalQuestController parentalQuestController)
		{
			if (_enableLog)
			{
				Debug.LogFormat("[{0}] OnParentalQuestCompletedHandler, quest name: {1}", GetType().Name, parentalQuestController.Name);
			}
			UnsubscribeFromParentalQuestEvents();
			AddCompletedQuest(parentalQuestController.Name);
			PostQuestCompleteMessage(parentalQuestController.Name);
			UpdateProgress();
		}

		private void AddCompletedQuest(string questName)
		{
			_completedQuestList.Add(questName);
		}

		private void PrepareQuestStaticData(string questName)
		{
			_currentQuestStaticData = StorageManager.StorageManager.Quest.LoadStaticData(questName);
		}

		/// <summary>
		/// Order matters: static data must be loaded before this call, and the controller must
		/// exist before its completion event is subscribed.
		/// </summary>
		private void PrepareParentalQuestController()
		{
			_currentParentalQuest = CreateParentalQuestController(_currentQuestStaticData);
			RegisterChestReward(_currentQuestStaticData.ChestRewardIDList);
			SubscribeToParentalQuestEvents();
		}

		/// <summary>
		/// ChestRewardIDList must be non-null for the foreach; an empty list registers nothing.
		/// </summary>
		private void RegisterChestReward(List<string> chestIDList)
		{
			foreach (var variableChestID in chestIDList)
			{
				_chestRegister.RegisterChest(variableChestID);
			}
		}

		private IParentalQuestController CreateParentalQuestController(BaseParentalQuestStaticData staticData)
		{
			IParentalQuestController parentalQuestController = QuestFactory.Controllers.CreateParentalQuest(staticData, _questRewardApplier);
			return parentalQuestController;
		}

		private void SaveQuestStorageState()
		{
			QuestStorageState questStorageState = GetState();
			StorageManager.StorageManager.Quest.SaveStateToFile(questStorageState);
		}

		private QuestStorageState LoadQuestStorageState()
		{
			QuestStorageState questStateStatus = StorageManager.StorageManager.Quest.LoadStateFromFile();
			return questStateStatus;
		}

		private bool IsQuestStorageStateExist()
		{
			var isStateFileExist = StorageManager.StorageManager.Quest.IsStateFileExist();
			return isStateFileExist;
		}

		private void SubscribeToParentalQuestEvents()
		{
			_currentParentalQuest.OnParentalQuestCompleted += OnParentalQuestCompletedHandler;
		}

		private void UnsubscribeFromParentalQuestEvents()
		{
			_currentParentalQuest.OnParentalQuestCompleted -= OnParentalQuestCompletedHandler;
		}

		private void InitParentalQuest(ParentalQuestState parentalQuestState)
		{
			_currentParentalQuest.Init(parentalQuestState);
		}

		private void ChangeQuestManagerState(QuestManagerState state)
		{
			_state = state;
		}

		private void SubsribeQuestManager()
		{
			EventNotificationSystem.EventNotificationSystem.Global.Subscribe<ConditionQuestStartEventMessage>(this);
		}

		private void UnsubscribeQuestManager()
		{
			EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<ConditionQuestStartEventMessage>(this);
		}

		private void PostQuestCompleteMessage(string questName)
		{
			EventNotificationSystem.EventNotificationSystem.Global.Post(this, new QuestCompleteMessage(questName));
		}
	}
}
