/*
 * Arguments for an app-launched event: gender, age and level number, each tagged with its
 * UMDOriginalName key.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppLaunchedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
    }
}
