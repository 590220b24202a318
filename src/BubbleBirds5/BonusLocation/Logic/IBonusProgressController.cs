using System;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.Initializer;

namespace BubbleBirds5.BonusLocation.Logic
{
    /// <summary>
    /// Bonus item progress and the chest rewards that depend on it.
    /// </summary>
    public interface IBonusProgressController: IInitializeItem, IBonusProgressInfo
    {
        /// <summary>
        /// Resources by current round
        /// </summary>
        IBonusResourceController Resources { get; }

        /// <summary>
        /// Give reward from current chest
        /// </summary>
        void GiveChestReward(Action onCompleteAnim);

        /// <summary>
        /// Call when level is started
        /// </summary>
        void OnStartRound();

        /// <summary>
        /// Call when level is complete
        /// </summary>
        /// <param name="isWin">True if game is win</param>
        void OnEndRound(bool isWin);

        /// <summary>
        /// Save progress of level with old settings(progress profession)
        /// </summary>
        void SaveCurrentProgress();

        /// <summary>
        /// Only takes a fresh snapshot of chest progress; nothing is reset.
        /// </summary>
        void ClearProgress();
    }
}
