namespace Game.GameElements.GameComponent.Interfaces.View
{
    /// <summary>
    /// Marks what an animator needs to play a component animation (EffectsAnimatorParams).
    /// </summary>
    public interface IComponentAnimatorParams
    {
    }
}
