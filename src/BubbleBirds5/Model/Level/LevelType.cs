/*
 * Level kinds: Normal is 0 and the default, and Rotate is 1.
 */
namespace BubbleBirds5.Model.Level {
    public enum LevelType {
        Normal,
        Rotate
    }
}
