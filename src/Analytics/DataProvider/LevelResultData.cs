/*
 * A plain holder of settable properties for one level's outcome, with no logic of its own, so
 * every value is whatever its writer assigned and anything left unset reads as 0, false or null.
 */
using BubbleBirds5.Model.Level;

namespace Analytics.DataProvider
{
    /// <summary>
    /// The outcome of one played level, filled when the round ends and read by the progress
    /// controllers, the end-round rewards and analytics.
    /// </summary>
    public class LevelResultData
    {
        /// <summary>
        /// Nothing here keeps LevelNumber in step with CurrentLevel; each is set on its own.
        /// </summary>
        public Level CurrentLevel { get; set; }
        public int LevelNumber { get; set; }
        public int GoalElementsCount { get; set; }
        public string Goal { get; set; }
        public int Stars { get; set; }
        /// <summary>
        /// No relation between Stars, CountNewStars and CountPreviosStars is enforced here.
        /// </summary>
        public int CountNewStars { get; set; }
        public int CountPreviosStars { get; set; }
        public bool IsGiveAward { get; set; }
        public bool Success { get; set; }
        public bool Hard { get; set; }
        public int Score { get; set; }
        public string Result { get; set; }
        public int MovesLeft { get; set; }
        /// <summary>
        /// MovesLeft, MovesLevelStart and MovesAdd are independent values; none is derived from the
        /// others.
        /// </summary>
        public int MovesLevelStart { get; set; }
        public int MovesAdd { get; set; }
        public bool ExtraMovesBought { get; set; }
        public int GameFieldBirdsCountStart { get; set; }
        public int GameFieldBirdsCountRemaining { get; set; }
        public int ObjectsLeft { get; set; }
        public int PowerUpsCount { get; set; }
        public int CountBuyProlongation { get; set; }
        public int CountAdProlongation { get; set; }
        public int LostEnergy { get; set; }
        /// <summary>
        /// A float left unset reads 0, the same as a measured zero.
        /// </summary>
        public float AverageAimTime { get; set; }
        public float AverageGoodShotDistance { get; set; }
        public float AverageBadShotDistance { get; set; }
        public int RicochetShotsCount { get; set; }
    }
}
