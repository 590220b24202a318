namespace BubbleBirds5.BonusLocation.Logic
{
    /// <summary>
    /// The round lifecycle for collected bonus items; Initialize and Dispose must be paired.
    /// </summary>
    public interface IBonusResourceController: IBonusResourceInfo
    {
        /// <summary>
        /// Start listening for collected resources
        /// </summary>
        void Initialize();

        /// <summary>
        /// Stop listening for collected resources
        /// </summary>
        void Dispose();

        /// <summary>
        /// Call when level is started
        /// </summary>
        void OnStartRound();

        /// <summary>
        /// Call when level is complete
        /// </summary>
        /// <param name="isWin">Win flag</param>
        void OnEndRound(bool isWin);

    }
}
