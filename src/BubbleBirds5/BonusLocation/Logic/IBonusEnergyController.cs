/*
 * Splits bonus-location energy into a read-only view of the amount, fullness and time to
 * restoring, and a controller that adds, removes or refills energy.
 */
using System;

namespace BubbleBirds5.BonusLocation.Logic
{
    public interface IBonusEnergyController : IBonusEnergyInfo
    {
        void AddEnergy(int count);
        void RemoveEnergy(int count);
        void Refill();
    }

    public interface IBonusEnergyInfo
    {
        int CurrentValue { get; }
        bool IsFull { get; }
        TimeSpan TimeToRestoring { get; }
    }
}
