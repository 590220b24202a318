/*
 * Init, a per-level ad check, and a banner-skip flag.
 */
namespace Controller
{
    public interface IAdEnableChecker
    {
        bool SkipShowAdsBanner { get; }
        void Init();
        bool CheckAdEnabled(int levelNumber);
    }
}
