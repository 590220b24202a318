/*
 * Arguments for a cross-promo jump-time action: gender, age, a target string and an rc code.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDCrosspromoJumpTimeActionArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("target")]
        string Target { get; }
        /// <summary>
        /// Rc is a string here, unlike the int Rc in the purchase-verification-failed set.
        /// </summary>
        [UMDOriginalName("rc")]
        string Rc { get; }
    }
}
