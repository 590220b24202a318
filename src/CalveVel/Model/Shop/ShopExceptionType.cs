/*
 * Sorts shop failures into two kinds: cancelled by the user, or unknown.
 */
namespace CalveVel.Model.Shop {
    public enum ShopExceptionType {
        UserCancelled,
        Unknown
    }
}
