namespace BubbleBirds5.Model.Game
{
    /// <summary>
    /// Marks a piece placed on the board in the game scene (GameElementBase).
    /// </summary>
    public interface IGameElement
    {
    }
}
