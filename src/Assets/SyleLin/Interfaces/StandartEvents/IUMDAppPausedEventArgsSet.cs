/*
 * Arguments for an app-paused event, holding only gender and age.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppPausedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
    }
}
