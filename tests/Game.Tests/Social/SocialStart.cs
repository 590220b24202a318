using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.TemporaryItems.Logic;
using BubbleBirds5.TimerItems.Logic;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;

namespace Game.Tests.Social
{
    // Until the boot reaches the map on its own, the social tests start the game to its Init scene (logger,
    // server client, loading screen) and load the profile and lives as the boot chain does.
    static class SocialStart
    {
        public static GameRun Start(string dataFolder = null)
        {
            GameRun run = GameRun.Start(dataFolder);
            run.StepUntilScene("(xHD) Init", 20);
            bool loaded = false;
            ProfileController.Instance.LoadMainProfile(p => loaded = true);
            run.StepUntil(() => loaded, 10);
            PermanentSingleton<TimerItemsController>.Instance.GetTimerItem("none");
            TemporaryItemsController.Instance.Initialize(null);
            PermanentSingleton<EnergyController>.Instance.Initialize(5, TimeSpan.FromMinutes(30), null);
            return run;
        }
    }
}
