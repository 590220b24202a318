/*
 * A debug button that, on click, posts quest progress messages through the global notification
 * system and then asks for an event state check.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Melteria.ITPanel.Logic;

namespace ITPanel.Implimentation.Buttons
{
	public class ITEventProgressUpdate : ITButton
	{
		public ITEventProgressUpdate(string label)
		{
			Label = label;
		}

		public override bool IsAvaliable => true;

		protected override void OnClick()
		{
			// The bound is inclusive, so values 0 through 5 are cast to the color enum and six
			// collect messages are posted.
			for (var i = 0; i <= 5; i++)
			{
				EventNotificationSystem.Global.Post(
					this,
					new CollectBirdEventMessage((BubbleBirds5.Model.Game.Birds.Color) i, 10));
			}

			EventNotificationSystem.Global.Post(this, new CollectElectroBirdEventMessage(10));
			// Posted after every collect message.
			EventNotificationSystem.Global.Post(this, new QuestSystem.EventMessage.CheckEventStateMessage());
			
		}
	}
}
