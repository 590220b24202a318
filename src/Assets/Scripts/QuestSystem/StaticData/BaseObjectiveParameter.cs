/*
 * Abstract base for objective definitions, holding target count, texts, ID, sprite and objective
 * type, with virtual methods that subclasses override to report their type and extra parameter.
 */
namespace Assets.Scripts.QuestSystem.StaticData
{
	public abstract class BaseObjectiveParameter
	{
		public int TargetCount;
		public string FormattedDescription;
		public string Name;
		public ObjectiveTypes ObjectiveType;
		public int ID;
		public string SpriteName;
		public string NotificationTitle;

		protected BaseObjectiveParameter()
		{

		}

		public virtual ObjectiveTypes GeObjectiveTypes()
		{
			return ObjectiveType;
		}

		public virtual object GetAdditionalParameters()
		{
			// The base extra parameter is the objective ID, boxed as object.
			return ID;
		}

		public override string ToString()
		{
			var debugString = string.Format("[{0}] Name: {1}, FormattedDescription: {2}, TargetCount: {3}",
							GetType().Name, Name, FormattedDescription, TargetCount);
			return debugString;
		}
	}
}
