/*
 * Declares CustomUpdate for components that an update manager accepts.
 */
namespace Assets.UnityCrossPromoPELVINO.Engine.MonoBehaviourTools
{
    public interface ICustomUpdatable
    {
        void CustomUpdate();
    }
}
