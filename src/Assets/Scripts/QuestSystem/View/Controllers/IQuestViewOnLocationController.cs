/*
 * Controls the quest and chest buttons on a location. It takes the quest and chest informers, the
 * view and an unlock level, and shows, hides or disables the buttons. It runs pulse animations for
 * both icons and a chest hide animation, raising a separate end event for each of these three
 * animations.
 */
using System;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public interface IQuestViewOnLocationController : IViewDisposable
    {
        void InitInformers(IParentalQuestInformer questInformer, IChestInformer chestInformer);
        void InitView(QuestViewOnLocation questView);
        void InitUnlockLevel(int unlockLevel);
        void ShowButtons(bool force = false);
        void DisableButtons();
        void ShowChestButton();
        void HideChestBitton();
        void ShowQuestButton(bool locked);
        void HideQuestButton();
        void StartChestIconPulseAnimation();
        void StartQuestIconPulseAnimation();
        void StartChestHideAnimation();
        event Action OnChestIconPulseAnimationEndEvent;
        event Action OnQuestIconPulseAnimationEndEvent;
        event Action OnChestHideAnimationEndEvent;
    }
}
