/*
 * Holds the saved state of a parental quest (start time in ticks, chain states, overall state and
 * completion reason) and formats it for debugging.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.QuestSystem.StaticData;

namespace Assets.Scripts.QuestSystem.State
{
	public class ParentalQuestState
	{
		public long StartQuestTimeTicks;
		public List<ChainQuestState> ChainQuestStates;
		public QuestStates State;
		public QuestCompleteReason CompleteReason;

		public ParentalQuestState()
		{

		}

		public override string ToString()
		{
			string resultString = string.Empty;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(resultString);

			foreach (var chainQuestState in ChainQuestStates)
			{
				stringBuilder.Append(chainQuestState.ToString());
			}
			resultString = stringBuilder.ToString();

			// The format indices are not in argument order: the chain text, index 2, prints last.
			// The ticks go through new DateTime, so a value of 0 prints DateTime.MinValue;
			// ChainQuestStates must be non-null.
			var debugString = string.Format("[{0}] ParentalQuestState: StartQuestTimeTicks:{1}, State: {3}, ConpleteReason: {4}, ChainQuestStates: {2}",
								GetType().Name, new DateTime(StartQuestTimeTicks), resultString, State, CompleteReason);
			return debugString;
		}
	}
}
