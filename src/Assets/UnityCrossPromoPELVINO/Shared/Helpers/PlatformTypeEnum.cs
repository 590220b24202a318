/*
 * Store platforms, each tagged with an Info string such as googleplay. Undefined is the 0 default
 * and has no tag.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Common;

namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    public enum PlatformTypeEnum
    {
        Undefined,
        [Info("googleplay")]
        GooglePlay,
        [Info("amazon")]
        Amazon,
        [Info("ipad")]
        IPad,
        [Info("iphone")]
        IPhone
    }
}
