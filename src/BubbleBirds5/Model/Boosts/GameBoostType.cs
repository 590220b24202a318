/*
 * Boost kinds numbered from 0 in declaration order, so reordering renumbers them.
 */
namespace BubbleBirds5.Model.Boosts {
    public enum GameBoostType {
        ExtraMoves,
        ComboPowerUps,
        BossHP,
        FreeBoost5,
        FreeBoost3
    }
}
