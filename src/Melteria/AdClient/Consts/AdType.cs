/*
 * Ad formats: banner, interstitial, more apps, offer wall and rewarded video.
 */
namespace Melteria.AdClient.Consts {
    public enum AdType {
        Banner,
        Interstitial,
        MoreApps,
        OfferWall,
        RewardVideo
    }
}
