/*
 * Turns quest and event messages from the global event system into analytics events sent through
 * the analytics manager singleton. Each event carries a quest id, the fixed event name and the
 * player's last level number, plus at most one message-specific field. The constructor reads the
 * stored quest id from PlayerPrefs, and SetCurrentEventQuestMessage replaces it. The constructor
 * also subscribes to all seven message types, so creating the instance is enough to start
 * reporting.
 */
using System.Collections.Generic;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using BubbleBirds5.Controller;
using QuestSystem.Interfaces;
using UnityEngine;
using CalveVel.Analitycs;
using CalveVel.Helpers.Singleton;

namespace QuestSystem
{
	public sealed class QuestAnalyticsManager : IQuestAnalyticsManager,
		IHandleEventMessage<ConditionQuestStartEventMessage>,
		IHandleEventMessage<EventMessage.Analytics.EventWindowOpenMessage>,
		IHandleEventMessage<EventMessage.Analytics.EventTutorialStartMessage>,
		IHandleEventMessage<EventMessage.Analytics.EventTaskCompleteMessage>,
		IHandleEventMessage<EventMessage.Analytics.EventCompleteMessage>,
		IHandleEventMessage<EventMessage.Analytics.EventPrizeReceivedMessage>,
		IHandleEventMessage<EventMessage.Analytics.SetCurrentEventQuestMessage>
	{
		/// <summary>
		/// Serves both as the event_name value and as the prefix of the PlayerPrefs keys, so
		/// renaming it also changes which stored values are found.
		/// </summary>
		private const string EventQuestName = "Cats attack";

		private readonly string _storedQuestIdKey = $"{EventQuestName}_event_quest_id";
		/// <summary>
		/// Is 1 when no id is stored yet; otherwise the constructor loads the stored value.
		/// </summary>
		private int _storedQuestId = 1;
		private bool _enableLog = false;

		public QuestAnalyticsManager()
		{
			if (PlayerPrefs.HasKey(_storedQuestIdKey))
			{
				_storedQuestId = PlayerPrefs.GetInt(_storedQuestIdKey);
			}
			SubscribeQuestManager();
		}

		public void Handle(object sender, ConditionQuestStartEventMessage eventMessage)
		{
			// The presented event is sent at most once per PlayerPrefs store: the flag key is
			// written before sending, so later start messages skip this block.
			if (!PlayerPrefs.HasKey($"{EventQuestName}_event_presented"))
			{
				PlayerPrefs.SetInt($"{EventQuestName}_event_presented", 1);

				if (_enableLog)
				{
					Debug.Log($"<color=orange>{"event_presented"}, {"quest_id"} = {_storedQuestId}, {"event_name"} = {EventQuestName}, {"level_number"} = {GetLastLevelProgress()}</color>");
				}

				PermanentSingleton<CalveVel.Analitycs.AnalyticsManager>.Instance.SendEvent
				(
					"event_presented",
					new Dictionary<string, object>
					{
						{ "quest_id" , 1},
						{ "event_name", EventQuestName},
						{ "level_number", GetLastLevelProgress() },
					},
					CalveVel.Analitycs.AnalyticsType.Infinario
				);
			}
		}

		public void Handle(object sender, EventMessage.Analytics.EventWindowOpenMessage eventMessage)
		{
			if (_enableLog)
			{
				// location is the window-open source taken from the message as is.
				Debug.Log($"<color=orange>{"event_opened"}, {"quest_id"} = {_storedQuestId}, {"event_name"} = {EventQuestName}, {"level_number"} = {GetLastLevelProgress()}, {"location"} = {eventMessage.WindowOpenEventSource}</color>");
			}
			PermanentSingleton<CalveVel.Analitycs.AnalyticsManager>.Instance.SendEvent
			(
				"event_opened",
				new Dictionary<string, object>
				{
					{ "quest_id" , _storedQuestId},
					{ "event_name", EventQuestName},
					{ "level_number", GetLastLevelProgress() },
					{ "location", eventMessage.WindowOpenEventSource }
				},
				CalveVel.Analitycs.AnalyticsType.Infinario
			);
		}

		public void Handle(object sender, EventMessage.Analytics.EventTutorialStartMessage eventMessage)
		{
			if (_enableLog)
			{
				// step is the message's TutorialIndex, with no offset.
				Debug.Log($"<color=orange>{"event_tutorial"}, {"quest_id"} = {_storedQuestId}, {"event_name"} = {EventQuestName}, {"level_number"} = {GetLastLevelProgress()}, {"step"} = {eventMessage.TutorialIndex}</color>");
			}
			PermanentSingleton<CalveVel.Analitycs.AnalyticsManager>.Instance.SendEvent
			(
				"event_tutorial",
				new Dictionary<string, object>
				{
					{ "quest_id" , _storedQuestId},
					{ "event_name", EventQuestName},
					{ "level_number", GetLastLevelProgress() },
					{"step", eventMessage.TutorialIndex }
				},
				CalveVel.Analitycs.AnalyticsType.Infinario
			);
		}

		public void Handle(object sender, EventMessage.Analytics.EventTaskCompleteMessage eventMessage)
		{
			if (_enableLog)
			{
				// task_id is sent one-based, so TaskIndex 0 is reported as 1.
				Debug.Log($"<color=orange>{"event_quest_task_completed"}, {"quest_id"} = {_storedQuestId}, {"event_name"} = {EventQuestName}, {"level_number"} = {GetLastLevelProgress()}, {"task_id"} = {eventMessage.TaskIndex + 1}</color>");
			}
			PermanentSingleton<CalveVel.Analitycs.AnalyticsManager>.Instance.SendEvent
			(
				"event_quest_task_completed",
				new Dictionary<string, object>
				{
					{ "quest_id" , _storedQuestId},
					{ "event_name", EventQuestName},
					{ "level_number", GetLastLevelProgress() },
					{"task_id", eventMessage.TaskIndex + 1 }
				},
				CalveVel.Analitycs.AnalyticsType.Infinario
			);
		}

		public void Handle(object sender, EventMessage.Analytics.EventPrizeReceivedMessage eventMessage)
		{
			if (_enableLog)
			{
				Debug.Log($"<color=orange>{"event_prize"}, {"quest_id"} = {_storedQuestId}, {"event_name"} = {EventQuestName}, {"level_number"} = {GetLastLevelProgress()}</color>");
			}
			PermanentSingleton<CalveVel.Analitycs.AnalyticsManager>.Instance.SendEvent
			(
				"event_prize",
				new Dictionary<string, object>
				{
					{ "quest_id" , _storedQuestId},
					{ "event_name", EventQuestName},
					{ "level_number", GetLastLevelProgress() },
				},
				CalveVel.Analitycs.AnalyticsType.Infinario
			);
		}

		public void Handle(object sender, EventMessage.Analytics.EventCompleteMessage eventMessage)
		{
			if (_enableLog)
			{
				// result is "passed" when EventPassed is true and "time_out" otherwise.
				Debug.Log($"<color=orange>{"event_end"}, {"quest_id"} = {_storedQuestId}, {"event_name"} = {EventQuestName}, {"level_number"} = {GetLastLevelProgress()}, {"result"} = {(eventMessage.EventPassed ? "passed" : "time_out")}</color>");
			}
			PermanentSingleton<CalveVel.Analitycs.AnalyticsManager>.Instance.SendEvent
			(
				"event_end",
				new Dictionary<string, object>
				{
					{ "quest_id" , _storedQuestId},
					{ "event_name", EventQuestName},
					{ "level_number", GetLastLevelProgress() },
					{ "result", eventMessage.EventPassed ? "passed" : "time_out" }
				},
				CalveVel.Analitycs.AnalyticsType.Infinario
			);
		}

		public void Handle(object sender, EventMessage.Analytics.SetCurrentEventQuestMessage eventMessage)
		{
			// The stored id is one more than the message's QuestId, so QuestId 0 becomes 1. It is
			// written to PlayerPrefs so the constructor reloads it in later sessions.
			_storedQuestId = 1 + eventMessage.QuestId;
			PlayerPrefs.SetInt(_storedQuestIdKey, _storedQuestId);
		}

		private int GetLastLevelProgress()
		{
			// Reads the current profile's last level number on each call, so every event carries
			// the value at the time it is sent.
			return PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber;
		}

		/// <summary>
		/// The subscribed types must match the Handle overloads above, since each one is delivered
		/// only through its own overload.
		/// </summary>
		private void SubscribeQuestManager()
		{
			EventNotificationSystem.Global.Subscribe<ConditionQuestStartEventMessage>(this);
			EventNotificationSystem.Global.Subscribe<EventMessage.Analytics.EventWindowOpenMessage>(this);
			EventNotificationSystem.Global.Subscribe<EventMessage.Analytics.EventTutorialStartMessage>(this);
			EventNotificationSystem.Global.Subscribe<EventMessage.Analytics.EventTaskCompleteMessage>(this);
			EventNotificationSystem.Global.Subscribe<EventMessage.Analytics.EventCompleteMessage>(this);
			EventNotificationSystem.Global.Subscribe<EventMessage.Analytics.EventPrizeReceivedMessage>(this);
			EventNotificationSystem.Global.Subscribe<EventMessage.Analytics.SetCurrentEventQuestMessage>(this);
		}
	}
}
