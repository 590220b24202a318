namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    /// <summary>
    /// Константы, относящиеся к сложности генерации уровней
    /// </summary>
    public class GameDifficultyConsts
    {
        /// <summary>
        /// Префикс для PlayerPrefs-а, относящегося к настройкам сложности (имя хранимого в памяти словаря содержащего уровни, отличающиеся от базового)
        /// </summary>
        public const string DIFFICULTY_PREF_KEY = "levelComplDictionary";

        /// <summary>
        /// Префикс для PlayerPrefs-а, относящегося к настройкам сложности (имя хранимого в памяти словаря содержащего размер шагов изменения уровней)
        /// </summary>
        public const string DIFFICULTY_STEP_PREF_KEY = "levelDifficultyStepArray";

        /// <summary>
        /// Префикс для PlayerPrefs-а, отражающего текущий уровень игрока
        /// </summary>
        public const string EXP_LEVEL_NUMBER_PREF_KEY = "expectedLevelNumber";

        /// <summary>
        /// Префикс для PlayerPrefs-а, содержащего количество попыток игрока на текущем уровне
        /// </summary>
        public const string EXP_LEVEL_ATTEMPTS_PREF_KEY = "expectedLevelAttempts";

        /// <summary>
        /// Префикс для PlayerPrefs-а, содержащего длину побед подряд текущего игрока
        /// </summary>
        public const string WIN_CHAIN_PREF_KEY = "winChainLength";

        /// <summary>
        /// Число шагов уведичения сложности (первая ступень)
        /// </summary>
        public const int SIMPLICITY_INCREASE_STEP_1 = 200;

        /// <summary>
        /// Число шагов уведичения сложности (вторая ступень)
        /// </summary>
        public const int SIMPLICITY_INCREASE_STEP_2 = 500;

        /// <summary>
        /// Число шагов уменьшения сложности
        /// </summary>
        public const int SIMPLICITY_DECREASE_STEP = -200;

        /// <summary>
        /// Число дней в прошлом, после которых мы можем увеличить сложность уровня
        /// </summary>
        public const int SIMPLICITY_DAYS_COUNT = 7;

        /// <summary>
        /// Число шагов уведичения сложности (третья ступень)
        /// </summary>
        public const int SIMPLICITY_INCREASE_STEP_3 = 500;

        /// <summary>
        /// Цвет первого цвета в логе
        /// </summary>
        public const string LOG_COLOR_1 = "";

        /// <summary>
        /// Цвет второго цвета в логе
        /// </summary>
        public const string LOG_COLOR_2 = "";

        /// <summary>
        /// Конец цветных сообщений в логе
        /// </summary>
        public const string LOG_COLOR_END = "";
    }
}
