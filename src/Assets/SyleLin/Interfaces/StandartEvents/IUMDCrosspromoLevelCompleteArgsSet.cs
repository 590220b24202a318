/*
 * Arguments for a completed cross-promo level: gender, age, level number, and time and score as
 * ints.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDCrosspromoLevelCompleteArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
        [UMDOriginalName("time")]
        int Time { get; }
        [UMDOriginalName("score")]
        int Score { get; }
    }
}
