/*
 * Arguments for a change in cross-promo loyalty: gender, age and a signed loyalty_delta int, which
 * can hold negative values.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDCrosspromoChangeLoyaltyArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("loyalty_delta")]
        int LoyaltyDelta { get; }
    }
}
