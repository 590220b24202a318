/*
 * Boss animation states; idle is 0, so it is the default value.
 */
namespace BubbleBirds5.View.Animation {
    public enum StateBossAnim {
        idle,
        show,
        hit,
        changeColor,
        death,
        generateBird
    }
}
