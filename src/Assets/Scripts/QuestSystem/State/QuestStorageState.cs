/*
 * Top-level snapshot that QuestManager saves and loads: current quest name, queued names,
 * completed names and the current quest's state.
 */
using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.State
{
	public class QuestStorageState
	{
		public string CurrentQuestName;
		public List<string> QueueQuest;
		public ParentalQuestState QuestState;
		public List<string> CompletedQuestList;

		public QuestStorageState()
		{

		}
	}
}
