/*
 * Reports resources counted for the current and the last round. The controller adds
 * initialization, disposal and round start and end hooks.
 */
namespace BubbleBirds5.BonusLocation.Logic
{
    public interface IBonusResourceController : IBonusResourceInfo
    {
        void Initialize();
        void Dispose();

        void OnEndRound(bool isWin);
        void OnStartRound();
    }

    public interface IBonusResourceInfo
    {
        int ResourcesByCurrentRound { get; }
        int ResourcesByLastRound { get; }
    }
}
