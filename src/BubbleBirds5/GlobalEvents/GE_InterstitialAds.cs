/*
 * Global event telling whether an interstitial ad is being shown.
 */
namespace BubbleBirds5.GlobalEvents
{
    public class GE_InterstitialAds
    {
        public sealed class InterstitialVisibilityChange : GlobalEvent
        {
            public bool IsShowed;
        }
    }
}
