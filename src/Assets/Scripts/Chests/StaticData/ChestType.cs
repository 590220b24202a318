/*
 * Chest grades, declared as Wooden, Bronze, Silver and Gold.
 */
namespace Assets.Scripts.Chests.StaticData
{
    public enum ChestType
    {
        Wooden,
        Bronze,
        Silver,
        Gold
    }
}
