/*
 * Trigger condition kinds: Common or QuestMain.
 */
namespace Assets.Scripts.TriggerSystems.Base
{
    public enum TriggerConditionType
    {
        Common,
        QuestMain
    }
}
