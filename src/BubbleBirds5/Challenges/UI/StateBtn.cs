namespace BubbleBirds5.Challenges.UI
{
    /// <summary>
    /// The state its button shows.
    /// </summary>
    public enum StateBtn
    {
        none,
        getReward,
        inProgress,
        completed
    }
}
