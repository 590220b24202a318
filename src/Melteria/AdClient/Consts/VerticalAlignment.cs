/*
 * Vertical banner alignment; None is the enum's default value.
 */
namespace Melteria.AdClient.Consts {
    public enum VerticalAlignment {
        None,
        Top,
        Bottom,
        Center
    }
}
