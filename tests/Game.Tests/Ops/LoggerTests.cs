using System;
using System.IO;
using System.Linq;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Ops
{
    // The logger as StartSceneInitializer sets it up ("Default" config): each tag's lines go to a
    // file of the session's log folder, and a logged exception zips the folder and posts it, with
    // the exception's message, to the server stand-in, which keeps it under logs/.
    [Collection("Engine")]
    public class LoggerTests
    {
        [Fact]
        public void TheSessionsLinesAreFiledAndAnExceptionSendsTheLogToTheServer()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.StepUntil(() => run.ActiveSceneName == "(xHD) Init", 20f));
                run.Step(30);
                // Lines wait in the buffer until an error or the app going to the background.
                run.Pause();
                run.Resume();

                string logs = Path.Combine(run.DataFolder, "player", "Logs", "LogFiles");
                string session = Directory.GetDirectories(logs).Single();
                string initLog = File.ReadAllText(Path.Combine(session, "InitializeManager.txt"));
                Assert.Contains("InitializeManager StartInit", initLog);

                UnityEngine.Debug.LogException(new InvalidOperationException("ops logger test"));
                string kept = Path.Combine(run.ServerFolder, "logs");
                bool arrived = run.StepUntil(() => Directory.Exists(kept) &&
                    Directory.GetFiles(kept, "*.json").Any(f => File.ReadAllText(f).Contains("ops logger test")), 20f);
                Assert.True(arrived);
                Assert.NotEmpty(Directory.GetFiles(kept, "*.zip"));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
