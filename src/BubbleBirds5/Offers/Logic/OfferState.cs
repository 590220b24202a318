/*
 * Offer lifecycle states; None is 0 and the default value.
 */
namespace BubbleBirds5.Offers.Logic {
    public enum OfferState {
        None,
        NoAvaliable,
        WaitStart,
        Started,
        Completed
    }
}
