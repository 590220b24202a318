/*
 * Writes collect-bird and collect-electro-bird messages from the global event system to the Unity
 * console. Subscribe must be called before any message is received, and Unsubscribe stops both
 * handlers.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.Tests
{
	public class CollectBirdTest : IHandleEventMessage<CollectBirdEventMessage>, IHandleEventMessage<CollectElectroBirdEventMessage>
{
		public void Subscribe()
		{
			EventNotificationSystem.EventNotificationSystem.Global.Subscribe<CollectBirdEventMessage>(this);
			EventNotificationSystem.EventNotificationSystem.Global.Subscribe<CollectElectroBirdEventMessage>(this);
		}

		public void Unsubscribe()
		{
			EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<CollectBirdEventMessage>(this);
			EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<CollectElectroBirdEventMessage>(this);
		}

		/// <summary>
		/// Both handlers only log the message fields and change no state.
		/// </summary>
		public void Handle(object sender, CollectBirdEventMessage eventMessage)
		{
			Debug.LogFormat("[CollectBirdTest] Handle : CollectBirdEventMessage: color: {0}, count: {1}", eventMessage.BirdColor, eventMessage.Count);
		}

		public void Handle(object sender, CollectElectroBirdEventMessage eventMessage)
		{
			Debug.LogFormat("[CollectBirdTest] Handle : CollectElectroBirdEventMessage: count: {0}", eventMessage.Count);
		}
	}
}
