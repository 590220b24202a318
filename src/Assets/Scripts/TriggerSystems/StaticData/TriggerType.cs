/*
 * Trigger kinds: Common or Quest.
 */
namespace Assets.Scripts.TriggerSystems.StaticData
{
    public enum TriggerType
    {
        Common,
        Quest
    }
}
