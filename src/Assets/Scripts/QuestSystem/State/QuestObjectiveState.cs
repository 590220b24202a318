/*
 * Holds one objective's saved progress toward its Target, with its name, description, ID and
 * state, and formats it as a debug line.
 */
namespace Assets.Scripts.QuestSystem.State
{
	public class QuestObjectiveState
	{
		public int Target;

		public string Name;
		public string Description;
		public int CurrentProgress;
		public QuestStates ObjectiveState;
		public int ID;

		public QuestObjectiveState()
		{

		}

		public override string ToString()
		{
			var debugString = string.Format("[{0}] Name:{1}, Description: {2}, Target: {5}, CurrentProgress: {3}, ObjectiveState: {4}",
				GetType().Name, Name, Description, CurrentProgress, ObjectiveState, Target);
			return debugString;
		}
	}
}
