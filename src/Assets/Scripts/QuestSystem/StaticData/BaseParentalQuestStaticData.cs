/*
 * Static definition of a parental quest, loaded by name: its chains, chest reward IDs, QuestTime
 * value, main texts and sprites, and lose sprite and texts.
 */
using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.StaticData
{
	public class BaseParentalQuestStaticData
	{
		public string Name;
		public int QuestId;
		public string Title;
		public List<BaseChainQuestStaticData> QuestChains;
		public List<string> ChestRewardIDList;
		public int QuestTime;
		public string MainDescription;
		public string MainSprite;

		public string LoseSprite;
		public List<string> LoseTextList;

		public BaseParentalQuestStaticData()
		{
		}
	}
}
