/*
 * Supplies the IUMDClientIO and the IOPath that an event package query manager is configured with.
 */
using Assets.SyleLin.Interfaces;

namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDEventPackesQueryManagerOptions
    {
        IUMDClientIO ClientIO { get; }
        string IOPath { get; }
    }
}
