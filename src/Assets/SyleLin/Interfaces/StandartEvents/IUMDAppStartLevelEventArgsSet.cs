/*
 * Arguments for a level-start event: gender, age and level number, each with its UMDOriginalName
 * key.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppStartLevelEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
    }
}
