/*
 * Price constant kinds; none is 0 and the default value.
 */
namespace BubbleBirds5.Settings {
    public enum TypePriceConstant {
        none,
        connectFB,
        inviteFriend
    }
}
