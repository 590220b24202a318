namespace Game.GameElements.GameComponent.Interfaces.Logic
{
    /// <summary>
    /// Marks what a component controller is created with (ComponentControllerParams).
    /// </summary>
    public interface IComponentControllerParams
    {
    }
}
