/*
 * Carries a quest-type trigger's static data; TriggerManager posts it just before registering that
 * trigger.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.StaticData;

public class RegiterQuestTriggerMessage : EventMessageBase
{
    public TriggerStaticData QuestTriggerStaticData;

    public RegiterQuestTriggerMessage(TriggerStaticData questTriggerStaticData)
    {
        QuestTriggerStaticData = questTriggerStaticData;
    }
}
