/*
 * Holds the saved progress of one quest chain (its ID, its state and the state of each objective)
 * and formats it as a debug string.
 */
using System.Collections.Generic;
using System.Text;

namespace Assets.Scripts.QuestSystem.State
{
	public class ChainQuestState
	{
		public int ID;
		public QuestStates ChainState;
		public List<QuestObjectiveState> ObjectiveStates;

		public ChainQuestState()
		{

		}

		public override string ToString()
		{
			string resultString = string.Empty;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(resultString);

			// ObjectiveStates must be set; the objective strings are joined with no separator.
			foreach (var questObjectiveState in ObjectiveStates)
			{
				stringBuilder.Append(questObjectiveState.ToString());
			}
			resultString = stringBuilder.ToString();

			var debugString = string.Format("[{0}] ChainQuestState: QuestObjectiveState: {1}, State:{2}", 
								GetType().Name, resultString, ChainState);
			return debugString;
		}
	}
}
