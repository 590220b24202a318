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
    }
}
