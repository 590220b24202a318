/*
 * Arguments for merging a cross-promo profile: gender, age, the cross-promo user id and the
 * network it belongs to.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDCrosspromoMergeProfileArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("crosspromo_uid")]
        string CrosspromoUid { get; }
        [UMDOriginalName("crosspromo_network")]
        string CrosspromoNetwork { get; }
    }
}
