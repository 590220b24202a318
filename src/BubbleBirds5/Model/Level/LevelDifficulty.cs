/*
 * Difficulty levels in the order Low, Medium, High, so their values rise from 0 to 2.
 */
namespace BubbleBirds5.Model.Level {
    public enum LevelDifficulty {
        Low,
        Medium,
        High
    }
}
