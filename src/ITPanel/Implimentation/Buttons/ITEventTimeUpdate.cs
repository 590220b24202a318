/*
 * A debug button that sets the quest start time to a fixed tick offset before the current local
 * time and stores the result in player preferences.
 */
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.QuestSystem.State;
using BubbleBirds5.ServiceLocator;
using System;
using UnityEngine;
using Melteria.ITPanel.Logic;

namespace ITPanel.Implimentation.Buttons
{
	public sealed class ITEventTimeUpdate : ITButton
	{
		public ITEventTimeUpdate(string label)
		{
			Label = label;
		}

		public override bool IsAvaliable => true;

		protected override void OnClick()
		{
			var gameController = ServiceLocator.Resolve<IGameController>();
			var state = gameController.QuestManager.QuestController.GetState();
			// DateTime.Now is local time, and the constant is subtracted, so the start lands
			// earlier than now.
			state.StartQuestTimeTicks = DateTime.Now.Ticks - 1727640000000L;
			PlayerPrefs.SetString("QuestTestTime", state.StartQuestTimeTicks.ToString());
		}
	}
}
