/*
 * Load state of a full screen ad, returned by GetInterstitialStatus.
 */
namespace Melteria.AdClient.Consts {
  public enum InterstitialStatus {
    NotLoaded,
    Loading,
    Loaded
  }
}
