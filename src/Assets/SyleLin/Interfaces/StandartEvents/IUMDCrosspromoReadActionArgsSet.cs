/*
 * Arguments for reading a cross-promo action: gender, age and the action id string.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDCrosspromoReadActionArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("action_id")]
        string ActionId { get; }
    }
}
