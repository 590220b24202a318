/*
 * Entry point to the bonus location. It reports whether the location is available and active, its
 * content pack and minimum level, and gives access to its profile data, energy, chest progress,
 * level progress, events manager and a timer-end bonus item, plus an init check with a completion
 * callback.
 */
using System;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.BonusLocation.View;
using BubbleBirds5.Events;
using BubbleBirds5.TemporaryItems.Logic;

namespace BubbleBirds5.BonusLocation.Logic
{
    public interface IBonusLocationController
    {
        EventsManager<GlobalBonuseLoactionEvent> EventsManager { get; }
        bool IsAvailable { get; }
        bool IsActive { get; }
        int ContentPack { get; }
        int MinLevel { get; }

        void CheckLocationInit(Action onComplete);

        ITemporaryItem TimerEndBonus { get; }
        IBonusLocationProfile Data { get; }
        IBonusEnergyController Energy { get; }
        IBonusProgressController Progress { get; }
        IBonusLevelController LevelProgress { get; }
    }
}
