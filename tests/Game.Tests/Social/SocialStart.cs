using System;
using System.IO;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.TemporaryItems.Logic;
using BubbleBirds5.TimerItems.Logic;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Social
{
    // The social jobs start where the player meets them: the map ("(xHD) Menu"), reached by a first
    // launch (GDPR, level 1) and a second launch on the same install and server. The settings and
    // notification tests start to the Init scene and load the profile and lives as the boot chain does.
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

        /// <summary>Two launches on one data folder; seed writes into the server's folder before the first.</summary>
        public static GameRun ToMap(Action<string> seed = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "social-" + Path.GetRandomFileName());
            if (seed != null)
            {
                Directory.CreateDirectory(Path.Combine(folder, "server"));
                seed(Path.Combine(folder, "server"));
            }
            GameRun run = GameRun.Start(folder);
            Assert.True(run.Boot());
            run.Stop();
            run = GameRun.Start(folder);
            Assert.True(run.Boot());
            Assert.Equal("(xHD) Menu", run.ActiveSceneName);
            run.Step(60);
            return run;
        }
    }
}
