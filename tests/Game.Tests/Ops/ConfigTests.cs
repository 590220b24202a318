using System;
using System.IO;
using BubbleBirds5.ABTest;
using BubbleBirds5.Controller;
using BubbleBirds5.UpdateVersion.Logic;
using BubbleBirds5.UpdateVersion.Model;
using System.Linq;
using CalveVel.Helpers.Singleton;
using CodeStage.AntiCheat.ObscuredTypes;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Ops
{
    // Server config and A/B tests (ABTestController: the shipped ab_test_paramtres.json, then the
    // server's answer to ask_and_compare laid over it) and the profile migrations that
    // UpdateVersionController runs between the saved version and the build's.
    [Collection("Engine")]
    public class ConfigTests
    {
        [Fact]
        public void AnABParameterFromTheServerChangesTheValueTheGameReads()
        {
            string data = OpsRun.NewDataFolder(
                "{\"values\":{\"debugPanel\":false},\"ab_tests\":{\"config_0\":{\"config_version\":\"7\",\"mask\":\"1\"," +
                "\"value\":{\"group\":\"b\",\"numberExtraBirdsForAds\":9}}}}");
            GameRun run = GameRun.Start(data);
            try
            {
                bool read = OpsRun.StepUntil(run, () => PermanentSingleton<ABTestController>.Exist &&
                                                PermanentSingleton<ABTestController>.Instance.GroupFromConfig == "b", 60f);
                Assert.True(read, "no A/B config read; scene " + run.ActiveSceneName);
                Assert.Equal(9, ABTestController.Parametres.NumberExtraBirdsForAds);
                // The shipped defaults file still gives what the server left out.
                Assert.Equal(200, ABTestController.Parametres.CountCoinsOnStartGame);
            }
            finally
            {
                run.Delete();
            }
        }

        [Theory]
        [InlineData("1.5.0", "1.8.5", "1.5.1,1.5.2,1.5.3,1.8.2,1.8.5")]
        [InlineData("1.3", "1.5.0.1", "1.3.3,1.5.0")]
        public void StepsRunAfterTheSavedVersionUpToTheBuildsInOrder(string from, string to, string steps)
        {
            var picked = new VersionUpdateData().GetUpdateManagerForVersions(from, to);
            Assert.Equal(steps, string.Join(",", picked.Select(m => m.Version.Value)));
        }

        [Fact]
        public void EachMigrationStepRunsOnce()
        {
            GameRun first = GameRun.Start();
            try
            {
                Assert.True(OpsRun.StepUntilPlay(first), first.ActiveSceneName);
                var profile = PermanentSingleton<ProfileController>.Instance.Current;
                // A new profile has nothing to migrate; it is marked with the build's version, the
                // newest the migrations know.
                Assert.Equal("1.8.5", profile.ClientData.LastVersion.Value);

                // A profile last saved by 1.5.0 meets this build on the next launch: steps 1.5.1 to
                // 1.8.5 run, 1.8.2 moving the bonus location's stored items into the profile.
                ObscuredPrefs.SetInt("BLNumberCollectItems", 7);
                first.Stop();
                string prefs = Path.Combine(first.DataFolder, "player", "PlayerPrefs.txt");
                File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"clientdata\":{\"Version\":\"1.8.5\"", "\"clientdata\":{\"Version\":\"1.5.0\""));
                using (GameRun second = GameRun.Start(first.DataFolder))
                {
                    Assert.True(OpsRun.StepUntilPlay(second), second.ActiveSceneName);
                    Assert.Contains("[UpdateVersionController] UpdateVersion from 1.5.0 to 1.8.5: 5 steps", second.Log);
                    profile = PermanentSingleton<ProfileController>.Instance.Current;
                    Assert.Equal(7, profile.BonusLocation.Resources);
                    Assert.Equal("1.8.5", profile.ClientData.LastVersion.Value);

                    // The next start finds the profile at the build's version: the step does not run again.
                    ObscuredPrefs.SetInt("BLNumberCollectItems", 9);
                    bool done = false;
                    PermanentSingleton<UpdateVersionController>.Instance.UpdateVersion(() => done = true);
                    Assert.True(done);
                    Assert.Equal(7, profile.BonusLocation.Resources);
                }
            }
            finally
            {
                first.Delete();
            }
        }
    }
}
