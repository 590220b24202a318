/*
 * Power-up kinds Rainbow, Bomb and Fire, numbered 0 to 2 in order.
 */
namespace BubbleBirds5.Model.PowerUps {
    public enum PowerUpType {
        Rainbow,
        Bomb,
        Fire
    }
}
