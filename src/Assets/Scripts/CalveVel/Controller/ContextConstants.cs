namespace Assets.Scripts.CalveVel.Controller
{
    /// <summary>
    /// Содержит константы, используемые в контекстах модели
    /// </summary>
    public static class ContextConstants
    {

        /// <summary>
        /// Констаты используемые в контексте MapProgressContexts
        /// </summary>
        /// <see cref="MapProgressContexts"/>
        public static class MapProgressContexts
        {
            /// <summary>
            /// Context keys for map progress.
            /// </summary>
            public const string END_LOCATION = "EndLocation";
            public const string END_GAME = "EndGame";
            public const string LEVEL_PROGRESS_ID = "LevelProgressID";
        }
    }
}
