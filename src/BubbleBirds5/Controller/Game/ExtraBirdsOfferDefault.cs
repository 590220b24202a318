/*
 * An offer variant that is never active and needs no setup.
 */
namespace BubbleBirds5.Controller.Game {
    public class ExtraBirdsOfferDefault : IExtraBirdsOffer {
        public bool IsActive => false;

        public void OnDestroy() { }
        public void OnInit() { }
    }
}
