/*
 * Condition kinds for opening a chest: CollectRubies or CollectOthers.
 */
namespace Assets.Scripts.Chests.StaticData
{
    public enum ChestOpenConditionType
    {
        CollectRubies,
        CollectOthers
    }
}
