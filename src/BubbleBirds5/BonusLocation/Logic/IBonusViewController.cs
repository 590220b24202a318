/*
 * Starts the bonus progress animation and reports its end through a callback.
 */
namespace BubbleBirds5.BonusLocation.Logic
{
    public interface IBonusViewController
    {
        void StartAnimProgress(System.Action onComplete);
    }
}
