//_________________________________________________________________Utils
using UnityEngine;


//_________________________________________________________________Mine
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Controller;
using static BubbleBirds5.GlobalEvents.GE_Challenges;
using BubbleBirds5.Challenges.Logic;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.Controller.Game;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Challenges.Conditions
{
    /// <summary>
    /// Tracks the longest run of SwapBird events within one round. Progress only rises when a run
    /// beats the best so far, so a later, shorter run never lowers it.
    /// </summary>
    public class ConditionSwapperLevel : BaseChallengeCondition
    {
        /// <summary>
        /// Counts swaps since the last StartRoundGame or EndRoundGame. It is not saved; only the
        /// best value, stored through CurProgressValue, is kept.
        /// </summary>
        private int curSequenceSwapper;

        public override void InitCallback()
        {
            GEvents.AddListener<SwapBird>(OnChangeState);
            GEvents.AddListener<StartRoundGame>(OnStartRound);
            GEvents.AddListener<EndRoundGame>(OnEndRound);
            base.InitCallback();
        }
        /// <summary>
        /// Removes the same three handlers that InitCallback added, so a replaced condition stops
        /// counting.
        /// </summary>
        public override void EndCondition()
        {
            GEvents.RemoveListener<SwapBird>(OnChangeState);
            GEvents.RemoveListener<StartRoundGame>(OnStartRound);
            GEvents.RemoveListener<EndRoundGame>(OnEndRound);

        }
        /// <summary>
        /// Fills placeholder {0} with the target count read from needResult.
        /// </summary>
        public override string GetDesciption(string description)
        {
            return string.Format(description, _maxProgressValue);
        }

        void OnStartRound(StartRoundGame param)
        {
            OnResetState();
        }
        void OnEndRound(EndRoundGame param)
        {
            OnResetState();
        }
        private void OnResetState()
        {

            curSequenceSwapper = 0;
        }
        /// <summary>
        /// Example: the best run is 3 and a new round resets the count to 0. Swaps 1, 2 and 3 leave
        /// progress at 3. A fourth swap raises it to 4 and runs the setter's completion check.
        /// </summary>
        void OnChangeState(SwapBird data)
        {
            curSequenceSwapper++;
            if (CurProgressValue < curSequenceSwapper)
            {
                CurProgressValue = curSequenceSwapper;
            }

        }
    }

}
