/*
 * Score, level number and time are fixed at construction. The currency count and campaign ID keep
 * public setters, so they can be filled in after the object is built.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.UnityCrossPromoPELVINO.Shared.Common
{
    /// <summary>
    /// Values the game reports with a level or currency event.
    /// </summary>
    public class UCP_ApplicationEventIdentifier : UCP_IApplicationEventIdentifier
    {
        public UCP_ApplicationEventIdentifier(int score, int levelNumber, int time)
        {
            Score = score;
            LevelNumber = levelNumber;
            Time = time;
        }

        public int Score { get; private set; }
        public int LevelNumber { get; private set; }
        public int Time { get; private set; }
        /// <summary>
        /// Stays zero until it is set.
        /// </summary>
        public int CurrencyCount { get; set; }
        public string AdCampaignId { get; set; }
    }
}
