/*
 * Settings for UMDEventPacketsListManager; UnityHelper runs its periodic save coroutine.
 */
using Assets.SyleLin.Interfaces;

namespace Assets.SyleLin.Engine.Interfaces
{
	public interface IUMDEventPacketsQueryManagerOptions
    {
        IUMDCoroutine UnityHelper { get; }
        IUMDClientIO ClientIO { get; }
        string IOPath { get; }
    }
}
