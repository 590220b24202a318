/*
 * Drives the chest reward window: it binds a window view and a reward list, shows or hides the
 * window, and raises events for the claim button and for chest opening. DisposeView comes from
 * IViewDisposable.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.QuestSystem.View.Interfaces;
using BubbleBirds5.Controller.Shop;

namespace Assets.Scripts.Chests.View
{
    public interface IChestRewardWindowController : IViewDisposable
    {
        void InitRewards(List<BaseReward> rewards);
        void InitWindow(ChestRewardWindow chestRewardWindow);
        void ShowWindow();
        void HideWindow();
        event Action OnClaimRewardButtonClickEvent;
        event Action OnChestOpenEvent;
    }
}
