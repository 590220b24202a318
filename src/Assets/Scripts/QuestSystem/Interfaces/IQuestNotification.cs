/*
 * Exposes one flag saying whether some quest event happened.
 */
namespace Assets.Scripts.QuestSystem.Interfaces
{
    public interface IQuestNotification
    {
        bool IsSomeQuestEventHappened { get; }
    }
}
