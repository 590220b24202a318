using System.IO;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ops
{
    // InitializeManager.LoadMaterials starts the cross-promo manager (UCPManager.CrossPromoInit):
    // it authorises with the cross-promo service and asks for its campaigns (none here, unless the server's data has some).
    [Collection("Engine")]
    public class CrossPromoTests
    {
        [Fact]
        public void TheBootStartsTheCrossPromoManager()
        {
            GameRun run = GameRun.Start();
            try
            {
                bool asked = OpsRun.StepUntil(run, () => OpsRun.Count(run, "ucp", "campaigns") > 0, 90f);
                Assert.True(asked, "no campaigns request; scene " + run.ActiveSceneName);
                Assert.True(OpsRun.Count(run, "ucp", "authorization") > 0);
            }
            finally
            {
                run.Delete();
            }
        }

        // A campaign put in the server's data folder (campaigns.json, its banner in banners/) shows the map's
        // cross-promo button, whose tap opens the cross-promo window; the levels the game reports are kept.
        [Fact]
        public void ACampaignOfTheServersDataShowsTheMapsCrossPromoButton()
        {
            GameRun first = GameRun.Start();
            Assert.True(first.Boot(), first.ActiveSceneName);
            first.Stop();
            Directory.CreateDirectory(Path.Combine(first.ServerFolder, "banners"));
            File.WriteAllBytes(Path.Combine(first.ServerFolder, "banners", "promo.png"), new byte[] { 1, 2, 3 });
            File.WriteAllText(Path.Combine(first.ServerFolder, "campaigns.json"),
                "{\"campaigns\":[{\"id\":\"promo\",\"location\":\"after\",\"period\":1,\"clickable\":true,\"since\":1,\"banner\":\"promo.png\"}]}");
            GameRun run = GameRun.Start(first.DataFolder);
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => GameObject.Find("CrossPromoButton/Texture") != null, 20f), run.Screen());
                Assert.True(File.Exists(Path.Combine(run.DataFolder, "player", "ucp", "promo.png")));
                run.Click("CrossPromoButton");
                Assert.Contains(run.Log, line => line.StartsWith("Application.OpenURL: " + run.ServerUrl + "/ucp/window?token="));

                PermanentSingleton<UCPManager>.Instance.SendLevelCompleted(100, 5, 30);
                Assert.True(run.StepUntil(() => File.Exists(Path.Combine(run.ServerFolder, "ucp.json")), 10f));
                Assert.Contains("\"level\": \"5\"", File.ReadAllText(Path.Combine(run.ServerFolder, "ucp.json")));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
