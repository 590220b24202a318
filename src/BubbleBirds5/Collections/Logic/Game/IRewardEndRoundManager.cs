/*
 * Tries to give an end-of-round reward from level results and then calls back.
 */
using System;
using Analytics.DataProvider;

namespace BubbleBirds5.Collections.Logic.Game
{
    public interface IRewardEndRoundManager
    {
        void TryGiveReward(LevelResultData resultData, Action onComplete);
    }
}
