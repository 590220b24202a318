/*
 * A test provider that reads level numbers from two input fields instead of game state.
 */
using UnityEngine.UI;

namespace Game.GameObjects.GameBoard.GameBoardBuilder.Test
{
    /// <inheritdoc />
    public class LevelInfoProviderTest : ILevelInfoProvider
    {
        private InputField _currentLevel;
        private InputField _lastLevel;

        public void Init(InputField currentLevel, InputField lastLevel)
        {
            _currentLevel = currentLevel;
            _lastLevel = lastLevel;
            // An empty current-level field starts at 0 so that parsing succeeds.
            if (string.IsNullOrEmpty(_currentLevel.text))
            {
                _currentLevel.text = "0";
            }
        }
        
        /// <inheritdoc />
        public int GetLastLevelNumber()
        {
            // An empty last-level field means one past the current level. int.Parse throws on
            // non-numeric text.
            return !string.IsNullOrEmpty(_lastLevel.text) ? int.Parse(_lastLevel.text) : int.Parse(_currentLevel.text) + 1;
        }

        /// <inheritdoc />
        public int GetCurrentLevelNumber()
        {
            return int.Parse(_currentLevel.text);
        }
    }
}
