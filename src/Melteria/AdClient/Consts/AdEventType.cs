/*
 * Events for a single ad; Cached is the enum's default value.
 */
namespace Melteria.AdClient.Consts {
    public enum AdEventType {
        Cached,
        Showed,
        Clicked,
        Closed,
        Failed
    }

}
