/*
 * Horizontal banner alignment; None is the enum's default value.
 */
namespace Melteria.AdClient.Consts {
    public enum HorizontalAlignment {
        None,
        Left,
        Right,
        Center
    }
}
