/*
 * Arguments for an app-resumed event, holding only gender and age.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppResumedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
    }
}
