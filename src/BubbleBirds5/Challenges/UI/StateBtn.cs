// Stand-in for the game's missing StateBtn of the challenge scroll button: the state its button shows.
namespace BubbleBirds5.Challenges.UI
{
    public enum StateBtn
    {
        none,
        getReward,
        inProgress,
        completed
    }
}
