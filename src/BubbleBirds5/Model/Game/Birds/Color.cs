/*
 * Undefined is -1, so default(Color) is Red, whose value is 0.
 */
namespace BubbleBirds5.Model.Game.Birds {
    public enum Color {
        Undefined = -1,
        Red = 0,
        Orange = 1,
        Yellow = 2,
        Green = 3,
        Blue = 4,
        Pink = 5,
    }
}
