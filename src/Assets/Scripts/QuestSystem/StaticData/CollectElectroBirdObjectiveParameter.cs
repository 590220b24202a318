/*
 * Objective definition whose type is set to CollectElectroBird at construction; its extra
 * parameter stays the inherited ID.
 */
namespace Assets.Scripts.QuestSystem.StaticData
{
	public class CollectElectroBirdObjectiveParameter : BaseObjectiveParameter
	{
		public CollectElectroBirdObjectiveParameter()
		{
			ObjectiveType = ObjectiveTypes.CollectElectroBird;
		}
	}
}
