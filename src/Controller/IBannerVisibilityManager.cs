/*
 * Init wires an IAdClient and an IAdEnableChecker; the other members show, hide and dispose of the
 * banner and report IsBannerShowed.
 */
using Melteria.AdClient;

namespace Controller
{
    public interface IBannerVisibilityManager
    {
        bool IsBannerShowed { get; }
        void Init(IAdClient adClientReference, IAdEnableChecker adEnableChecker);
        void ShowBanner();
        void HideBanner(bool needEvent);
        void Dispose();
    }
}
