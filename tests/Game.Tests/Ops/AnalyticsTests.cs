using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Tests.Support;
using GameServer;
using Xunit;

namespace Game.Tests.Ops
{
    // Analytics as the boot wires it: InitializeManager adds the AppsFlyer, Infinario and Inga
    // wrappers; Inga's events leave as UMD packets (MsgPack) that the server stand-in counts by
    // their event_type.
    [Collection("Engine")]
    public class AnalyticsTests
    {
        [Fact]
        public void TheFirstLevelsStartReachesTheServerAsAUmdPacket()
        {
            GameRun run = GameRun.Start();
            try
            {
                bool sent = OpsRun.StepUntil(run, () => OpsRun.Count(run, "umd", "level_start") > 0, 90f);
                Assert.True(sent, "no level_start packet; scene " + run.ActiveSceneName);
                Assert.True(OpsRun.Count(run, "umd", "start_session") > 0);

                // The packet carries the level's parameters (MsgPack map, the package's last item).
                Dictionary<object, object> level = Directory.GetFiles(Path.Combine(run.ServerFolder, "umd"))
                    .Select(f => (List<object>)new MsgPackReader(File.ReadAllBytes(f)).Read())
                    .Select(p => (Dictionary<object, object>)p[9])
                    .First(m => Equals(m["event_type"], "level_start"));
                Assert.Equal("1", Convert.ToString(level["level_number"]));
            }
            finally
            {
                run.Delete();
            }
        }

        // An MD event whose request fails is sent again after the pause.
        [Fact]
        public void AnMdEventWhoseRequestFailsIsSentAgain()
        {
            GameRun run = GameRun.Start();
            try
            {
                run.StepUntilScene("(xHD) Init", 20);
                bool failed = false;
                MDController.Instance.EventsServerURL = "http://127.0.0.1:1/md";
                MDController.Instance.MDEventSentFailed += m => failed = true;
                MDBinding.LogCustomEvent(new Dictionary<string, string> { { "event_type", "retry" } });
                Assert.True(run.StepUntil(() => failed, 10f));

                MDController.Instance.EventsServerURL = run.ServerUrl + "/md";
                Assert.True(run.StepUntil(() => OpsRun.Count(run, "md", "retry") > 0, 20f));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
