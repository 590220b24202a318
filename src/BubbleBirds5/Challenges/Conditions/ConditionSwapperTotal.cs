//_________________________________________________________________Utils
using UnityEngine;


//_________________________________________________________________Mine
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Controller;
using static BubbleBirds5.GlobalEvents.GE_Challenges;
using BubbleBirds5.Challenges.Logic;

namespace BubbleBirds5.Challenges.Conditions
{
    /// <summary>
    /// Counts every SwapBird event across all rounds with no reset, until the total reaches the
    /// needResult target.
    /// </summary>
    public class ConditionSwapperTotal : BaseChallengeCondition
    {
        public override void InitCallback()
        {
            GEvents.AddListener<SwapBird>(OnChangeState);
            base.InitCallback();
        }
        public override void EndCondition()
        {
            GEvents.RemoveListener<SwapBird>(OnChangeState);
        }
        public override string GetDesciption(string description)
        {
            return string.Format(description, _maxProgressValue);
        }

        void OnChangeState(SwapBird data)
        {
            // Each increment goes through the CurProgressValue setter. The setter copies progress
            // into the saved challenge data of the active condition and can fire completion.
            CurProgressValue += 1;
        }
    }
}
