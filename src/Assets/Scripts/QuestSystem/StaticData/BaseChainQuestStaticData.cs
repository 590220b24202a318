/*
 * Static definition of one quest chain: its objectives, texts, icon path, ID and rewards, with a
 * ToString that lists the objectives and rewards for debugging.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.QuestSystem.Interfaces;

namespace Assets.Scripts.QuestSystem.StaticData
{
	public class BaseChainQuestStaticData
	{
		/// <summary>
		/// Starts as an empty list rather than null.
		/// </summary>
		public List<BaseObjectiveParameter> Objectives = new List<BaseObjectiveParameter>();

		public string Title;
		public string Description;
		public string IconPath;
		public int ID;
		public List<QuestReward> QuestRewards;

		public BaseChainQuestStaticData()
		{

		}

		public override string ToString()
		{
			string resultString = string.Empty;
			string resultStringRewards = string.Empty;

			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(resultString);

			foreach (var objective in Objectives)
			{
				// Null objective entries are skipped instead of failing the debug output.
				if (objective == null)
				{
					continue;
				}

				stringBuilder.Append(objective.ToString());
			}
			resultString = stringBuilder.ToString();

			stringBuilder = new StringBuilder();
			// A null QuestRewards gives empty rewards text. Each reward appends its Type and then
			// its Count with no separator, so count 5 appears as a 5 right after the type name.
			if (QuestRewards != null)
			{
				foreach (var reward in QuestRewards)
				{
					stringBuilder.Append(reward.Type);
					stringBuilder.Append(reward.Count);
				}
			}
			resultStringRewards = stringBuilder.ToString();

			var debugString = string.Format("[{0}] Title: {1}, Description: {2}, IconPath: {3}, Objectives: {4}, Rewards: {5}",
								GetType().Name, Title, Description, IconPath, resultString, resultStringRewards);
			return debugString;
		}
	}
}
