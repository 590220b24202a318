namespace BubbleBirds5.Controller.Shop
{
    /// <summary>
    /// How a reward is shown: count and name, the count alone or the name alone.
    /// </summary>
    public enum ShowRewardFormat
    {
        full,
        onlyCount,
        onlyName
    }
}
