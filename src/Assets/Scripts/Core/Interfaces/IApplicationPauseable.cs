/*
 * Declares a Pause call for objects that react to application pause.
 */
namespace Assets.Scripts.Core.Interfaces
{
    public interface IApplicationPauseable
    {
        void Pause();
    }
}
