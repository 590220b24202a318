/*
 * Declares one parameterless Init method that a scene initializer implements.
 */
namespace AppEngine.Interfaces
{
    public interface ISceneInitializer
    {
        void Init();
    }
}
