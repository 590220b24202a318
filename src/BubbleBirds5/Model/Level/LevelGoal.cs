/*
 * Level goal kinds, with Boss at 0 and each later member one higher.
 */
namespace BubbleBirds5.Model.Level {
    public enum LevelGoal {
        Boss,
        Nest,
        Cages,
        Animal,
        ClearTheGameBoard,
        MaximumScore
    }
}
