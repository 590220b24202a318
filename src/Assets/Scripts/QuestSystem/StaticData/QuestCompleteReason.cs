/*
 * Why a quest ended: None, TimeIsUp or PassedAllQuests.
 */
namespace Assets.Scripts.QuestSystem.StaticData
{
    public enum QuestCompleteReason
    {
        None,
        TimeIsUp,
        PassedAllQuests
    }
}
