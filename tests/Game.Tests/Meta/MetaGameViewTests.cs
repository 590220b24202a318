using System;
using System.Globalization;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.ServerConfig.Logic;
using CalveVel.Helpers.Singleton;
using Game.Tests.Ops;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    // The map's meta game button (MetaGameView in "(xHD) Menu"): the event is available while the server
    // config's "metagame_end_date" lies ahead, and the button then shows the event map's icon and the time
    // left; the config arrives on one launch and is read on the next.
    [Collection("Engine")]
    public class MetaGameViewTests
    {
        [Fact]
        public void WithAnEndDateAheadTheMapShowsTheEventButtonWithTheTimeLeft()
        {
            string end = DateTime.UtcNow.AddDays(2).AddHours(3).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            string data = OpsRun.NewDataFolder("{\"values\":{\"metagame_end_date\":\"" + end + "\"}}");
            GameRun first = GameRun.Start(data);
            Assert.True(first.Boot());
            Assert.True(first.StepUntil(() => PermanentSingleton<ConfigController>.Instance.ConfigManager.DateLastSynch != string.Empty, 20f));
            first.Stop();

            GameRun run = GameRun.Start(data);
            try
            {
                Assert.True(run.Boot());
                Assert.Equal("(xHD) Menu", run.ActiveSceneName);
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/MetaGameView/MetaGameButton") != null, 20f));
                Assert.True(PermanentSingleton<MetaGameController>.Instance.IsMetaGameAvailable);
                Assert.False(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
                // The home map shows the way to the event map.
                Assert.NotNull(GameObject.Find("UIController/MetaGameView/MetaGameButton/MetaGameIcon"));
                Assert.Null(GameObject.Find("UIController/MetaGameView/MetaGameButton/HomeIcon"));
                Assert.StartsWith("2d 2h", GameObject.Find("UIController/MetaGameView/MetaGameButton/Timer").GetComponent<UILabel>().text);
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
