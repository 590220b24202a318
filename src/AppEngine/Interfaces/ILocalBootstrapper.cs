/*
 * Declares a single parameterless Init call for a local bootstrapper to implement.
 */
namespace AppEngine.Interfaces
{
    public interface ILocalBootstrapper
    {
        void Init();
    }
}
