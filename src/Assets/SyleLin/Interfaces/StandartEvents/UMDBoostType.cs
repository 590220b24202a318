namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// The boosts reported in boost events, one for each of the game's boosts.
    /// </summary>
    public enum UMDBoostType
    {
        ExtraMoves,
        ComboPowerUps,
        BossHP,
        FreeBoost5,
        FreeBoost3
    }
}
