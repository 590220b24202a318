namespace BubbleBirds5.Controller.DailyBonus
{
    /// <summary>
    /// Names a set of daily rewards; the name keys the set's stored day in prefs.
    /// </summary>
    public enum IdSetDailyReward
    {
        Default
    }
}
