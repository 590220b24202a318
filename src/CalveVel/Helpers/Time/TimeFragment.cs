namespace CalveVel.Helpers.Time
{
    /// <summary>
    /// How many time units a timer string shows (TimeManager's countValue): Hour gives hours,
    /// minutes and seconds, Min the two largest units.
    /// </summary>
    public static class TimeFragment
    {
        public const int Hour = 3;
        public const int Min = 2;
    }
}
