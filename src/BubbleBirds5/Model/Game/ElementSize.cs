/*
 * Element sizes x1, x3 and x7 are numbered 0, 1 and 2 in declaration order.
 */
namespace BubbleBirds5.Model.Game {
    public enum ElementSize {
        x1,
        x3,
        x7
    }
}
