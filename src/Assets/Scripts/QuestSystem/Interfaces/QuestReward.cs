/*
 * Defines a typed reward entry and an applier that grants lists of such entries. Only Ruby rewards
 * have an effect; entries of any other type are skipped. When the ProfileController singleton
 * exists, rubies are applied through RewardApplyController with a localized title and description,
 * and a ChainQuestRewardEventMessage is posted when the apply completes. Otherwise the ruby total
 * is read from PlayerPrefs, increased, broadcast in a RubyChangeEventMessage and written back.
 */
using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public class QuestReward
    {
        public QuestRewardType Type;
        public int Count;
    }

    public class BaseQuestRewardApplier : IQuestRewardApplier
    {
        private const string REWARD_TITLE_KEY = "AdsBoxReward/titleGetReward";
        private const string REWARD_MESSAGE_FORMAT_KEY = "AdsBoxReward/descriptionGetReward";
        private const string RUBIES_FORMAT_KEY = "CommonView/Quest_currency";

        /// <summary>
        /// A cached copy of the stored ruby total, refreshed from PlayerPrefs before each increment
        /// in the fallback path.
        /// </summary>
        private int _rubiesCount;

        private const string RUBIES_KEY = "Rubies";

        public static IQuestRewardApplier Create()
        {
            return new BaseQuestRewardApplier();
        }
        
        private BaseQuestRewardApplier()
        {
        }
        
        /// <summary>
        /// Applies the entries in list order; an empty list does nothing.
        /// </summary>
        public void ApplyReward(List<QuestReward> questRewards)
        {
            foreach (var questReward in questRewards)
            {
                ApplyReward(questReward);
            }
        }

        private void ApplyReward(QuestReward questReward)
        {
            var questRewardType = questReward.Type;
            
            switch (questRewardType)
            {
                case QuestRewardType.Ruby:
                    ApplyRuby(questReward.Count);
                    break;
            }
        }

        /// <summary>
        /// For example, with no ProfileController, a stored total of 10 and a reward of 5, the
        /// total becomes 15, a RubyChangeEventMessage(15, 5) is posted, and 15 is saved.
        /// </summary>
        private void ApplyRuby(int count)
        {
            if (global::CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Exist)
            {
                var rewards = new List<BubbleBirds5.Controller.Shop.BaseReward>
                {
                    new BubbleBirds5.Controller.Shop.BaseReward()
                    {
                        type = BubbleBirds5.Controller.Shop.TypeReward.Rubys,
                        number = count
                    }
                };

                // The onCompleteApply callback posts the chain reward message after the reward has
                // been applied.
                var infoApply = new BubbleBirds5.Controller.Shop.InfoApplyReward()
                {
                    orderShow = 4,
                    ClearOnInit = false,
                    title = I2.Loc.ScriptLocalization.Get(REWARD_TITLE_KEY),
                    description = PrepareRewardMessage(count),
                    onCompleteApply = PostChestRewardCompleteMessage
                };
                    
                global::CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.Shop.RewardApplyController>.Instance.ApplyRewards(rewards, infoApply);
            }
            else
            {
                // Reloads before adding, so a value written to PlayerPrefs since the last call is
                // not overwritten.
                LoadRubies();

                _rubiesCount += count;
                
                EventNotificationSystem.EventNotificationSystem.Global.Post(this,
                    new Chests.RubyChangeEventMessage(_rubiesCount, count));
                
                SaveRubies();
            }
        }
        
        private void LoadRubies()
        {
            _rubiesCount = UnityEngine.PlayerPrefs.GetInt(RUBIES_KEY, 0);
        }

        private void SaveRubies()
        {
            UnityEngine.PlayerPrefs.SetInt(RUBIES_KEY, _rubiesCount);
        }
        
        private void PostChestRewardCompleteMessage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Post(this,
                new EventMessage.ChainQuestRewardEventMessage());
        }

        /// <summary>
        /// The localized format receives the count as {0} and the localized currency word as {1}.
        /// </summary>
        private string PrepareRewardMessage(int count)
        {
            var messageFormat = I2.Loc.ScriptLocalization.Get(REWARD_MESSAGE_FORMAT_KEY);
            var rubiesPart = I2.Loc.ScriptLocalization.Get(RUBIES_FORMAT_KEY);
            var message = string.Format(messageFormat, count, rubiesPart);
            return message;
        }
    }
}
