/*
 * Treats the offer as active while the current profile's energy is 2 or less.
 */
using Controller;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Controller.Game {
    public class ExtraBirdsOfferLive : IExtraBirdsOffer {
        public bool IsActive => PermanentSingleton<ProfileController>.Instance.Current.Energy.Value <= 2;

        public void OnInit() { }
        public void OnDestroy() { }
    }
}
