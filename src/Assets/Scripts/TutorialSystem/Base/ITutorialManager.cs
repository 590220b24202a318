/*
 * Reports the manager state and whether a named tutorial is completed, has Init and Pause, and
 * defines the ManagerState values.
 */
using Assets.Scripts.Core.Interfaces;

namespace Assets.Scripts.TutorialSystem.Base
{
    public interface ITutorialManager : IApplicationPauseable
    {
        ManagerState ManagerState { get; }
        bool IsTutorialCompleted(string tutorialName);
        void Init();
    }

    public enum ManagerState
    {
        None,
        InProgress,
        Waiting
    }
}
