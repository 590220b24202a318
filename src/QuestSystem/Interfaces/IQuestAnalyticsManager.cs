namespace QuestSystem.Interfaces
{
    /// <summary>
    /// Sends the quest event's milestones to analytics.
    /// </summary>
    public interface IQuestAnalyticsManager
    {
    }
}
