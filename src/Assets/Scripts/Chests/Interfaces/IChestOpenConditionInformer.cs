/*
 * Read-only view of a chest open condition: chest ID, target count, and reactive raw and
 * calculated progress.
 */
using UniRx;

namespace Assets.Scripts.Chests.Interfaces
{
    public interface IChestOpenConditionInformer
    {
        int ChestId { get; }
        int Target { get; }
        IReadOnlyReactiveProperty<int> CurrentProgress { get; }
        IReadOnlyReactiveProperty<float> CalculatedProgress { get; }

    }
}
