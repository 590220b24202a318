/*
 * Direction taken by RotateBanner: left, right or none.
 */
namespace Melteria.AdClient.Consts {
    public enum Rotation {
        Left,
        Right,
        None
    }
}
