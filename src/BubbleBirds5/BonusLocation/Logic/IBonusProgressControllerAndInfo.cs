/*
 * Separates read-only chest progress from the controller that changes it. The read-only part
 * reports the chest count, current chest, reward availability, resources and per-chest progress.
 * The controller reacts to round start and end, gives a chest reward after an animation callback,
 * and saves or clears progress.
 */
using System.Collections.Generic;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.BonusLocation.Logic
{
    public interface IBonusProgressController : IBonusProgressInfo
    {
        List<BonusProgress> SavedChestProgress { get; }

        void GiveChestReward(System.Action onCompleteAnim);
        void OnEndRound(bool isWin);
        void OnStartRound();

        void SaveCurrentProgress();
        void ClearProgress();
    }

    public interface IBonusProgressInfo
    {
        int CountChests { get; }
        int CurrentChestNumber { get; }
        bool IsRewardAvailable { get; }

        IBonusResourceController Resources { get; }
        List<BaseReward> AvailableRewards { get; }
        BonusProgress TotalProgress { get; }

        BonusProgress GetProgressByChest(int index);
    }
}
