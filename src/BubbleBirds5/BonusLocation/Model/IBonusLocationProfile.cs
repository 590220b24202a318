/*
 * Holds the bonus location's saved state: location and level indices, collected items, the current
 * chest, energy with its last change time, a timer flag, and a read-only current flower type.
 */
using System;
using BubbleBirds5.BonusLocation.Settings;

namespace BubbleBirds5.BonusLocation.Model
{
    public interface IBonusLocationProfile
    {
        int IndexBonusLocation { get; set; }
        int IndexLastCompleteLevel { get; set; }
        int StartLocationLevelOrder { get; set; }
        int NumberCollectItems { get; set; }
        int NumberCurrentChest { get; set; }
        int NumberEnergy { get; set; }
        DateTime EnergyChangeTime { get; set; }
        bool IsWasStartedTimer { get; set; }
        FlowerType CurrentFlowerType { get; }
    }
}
