/*
 * Picks which reward list the lucky box uses. Each ParametersDataAds pairs a condition type with a
 * list of rewards. DataRewardAdsManager scans its list in order, takes the first set whose
 * condition is active, and falls back to the default set otherwise. The chosen set is cached until
 * the next RefreshTemplate, and CurrentRewardAds refreshes on first access when nothing is cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.Settings;

namespace BubbleBirds5.RewardAds.Model
{
    [Serializable]
    public class ParametersDataAds
    {
        [SerializeField]
        private TypeConditionRewardAds typeCondition;
        /// <summary>
        /// Created lazily on the first IsActiveCondition check and reused afterwards; it is not a
        /// serialized field.
        /// </summary>
        private IRewardAdsCondition condition;
        [SerializeField]
        private List<DataItemRewardAds> currentRewardsAds = new List<DataItemRewardAds>();

        public TypeConditionRewardAds TypeCondition
        {
            get { return typeCondition; }
        }
        public bool IsActiveCondition
        {
            get
            {
                // An entry with none always matches, so entries after it in the list are never
                // reached.
                if (typeCondition == TypeConditionRewardAds.none)
                    return true;
                if (condition == null)
                {
                    condition = CreateCondition(typeCondition);
                }

                // A condition type with no case in CreateCondition yields null and counts as
                // inactive.
                return condition != null && condition.IsActiveCondition;
            }
        }

        public List<DataItemRewardAds> GetData
        {
            get { return currentRewardsAds; }
        }

        private IRewardAdsCondition CreateCondition(TypeConditionRewardAds val)
        {
            switch (val)
            {
                case TypeConditionRewardAds.firstLaunch:
                    return new FirstLaunchAdsReward();
                case TypeConditionRewardAds.firstLaunchNextDay:
                    return new FirstLaunchAfterDayAdsReward();
                case TypeConditionRewardAds.loseLastLevel:
                    return new LoseLastLevelAdsReward();
            }

            return null;
        }
    }
    public class DataRewardAdsManager : MonoBehaviour
    {
        [SerializeField]
        private ParametersDataAds defaultParameters;
        private ParametersDataAds cachTemplate;
        [SerializeField]
        private List<ParametersDataAds> allParametersRewardAds = new List<ParametersDataAds>();

        public void RefreshTemplate()
        {
            cachTemplate = null;
            // List order is priority: when two conditions are active, the earlier entry wins.
            foreach (var param in allParametersRewardAds)
            {
                if (param.IsActiveCondition)
                {
                    cachTemplate = param;
                    break;
                }
            }

            if (cachTemplate == null)
            {
                cachTemplate = defaultParameters;
            }
        }

        public List<DataItemRewardAds> CurrentRewardAds
        {
            get
            {
                if (cachTemplate != null)
                    return cachTemplate.GetData;
                RefreshTemplate();
                if (cachTemplate != null)
                    return cachTemplate.GetData;
                return null;
            }
        }
    }
}
