namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    /// <summary>
    /// Key names used to read each level entry from the generator config JSON.
    /// </summary>
    public sealed class BoardBuilderConsts
    {
        /// <summary>
        /// Level number value key name
        /// </summary>
        public const string LEVEL_NUMBER_KEY = "level";

        /// <summary>
        /// Domain value key name
        /// </summary>
        public const string DOMAIN_KEY = "domain";

        /// <summary>
        /// Level difficulty key name
        /// </summary>
        public const string DIFFICULTY_KEY = "difficulty";

        /// <summary>
        /// Key of level obstacles mixing rule
        /// </summary>
        public const string OBSTACLE_MIX_KEY = "mixObstacles";
    }
}
