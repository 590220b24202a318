/*
 * Level comparison outcomes New, Modify and Equal, numbered 0 to 2.
 */
namespace BubbleBirds5.Model.Level {
    public enum LevelCompareResult {
        New,
        Modify,
        Equal
    }
}
