/*
 * Two reward kinds are declared here: Common and Temporal.
 */
namespace Assets.Scripts.Chests.StaticData
{
    public enum RewardType
    {
        Common,
        Temporal
    }
}
