/*
 * Tutorial customization hooks for swapping an action, toggling a component, and saving, setting
 * and resetting an int layer.
 */
namespace TutorialSystem.Customization
{
    public interface IActionResolver
    {
        void SetAction();
        void RestoreAction();
    }

    public interface IComponentAvailabilityResolver
    {
        void EnableComponent();
        void DisableComponent();
    }

    public interface ILayerResolver
    {
        void SaveLayer();
        void ResetLayer();
        void SetLayer(int val);
        int GetLayer();
    }
}
