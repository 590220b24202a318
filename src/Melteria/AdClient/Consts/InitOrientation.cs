/*
 * Start orientations, portrait or landscape, facing up or down, each with a Full variant, plus
 * OrientationNone as the default value.
 */
namespace Melteria.AdClient.Consts {
    public enum InitOrientation {
        OrientationNone,
        PortraitUp,
        PortraitUpFull,
        PortraitDown,
        PortraitDownFull,
        LandscapeUp,
        LandscapeUpFull,
        LandscapeDown,
        LandscapeDownFull
    }
}
