/*
 * A debug button that posts a conditional start message for the quest named "FirstEventQuest",
 * then an event state check, through the global notification system.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Melteria.ITPanel.Logic;

namespace ITPanel.Implimentation.Buttons
{
	public sealed class ITEventStart : ITButton
	{
		public ITEventStart(string label)
		{
			Label = label;
		}

		public override bool IsAvaliable => true;

		protected override void OnClick()
		{
			EventNotificationSystem.Global.Post(this, new ConditionQuestStartEventMessage("FirstEventQuest"));
			EventNotificationSystem.Global.Post(this, new QuestSystem.EventMessage.CheckEventStateMessage());
			
		}
	}
}
