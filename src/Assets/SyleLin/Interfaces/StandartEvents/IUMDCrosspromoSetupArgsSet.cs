/*
 * Arguments for cross-promo setup: gender, age, a reference string and an rc code kept as a
 * string.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDCrosspromoSetupArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("reference")]
        string Reference { get; }
        [UMDOriginalName("rc")]
        string Rc { get; }
    }
}
