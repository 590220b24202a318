using System.Linq;
using BubbleBirds5.Energy.Logic;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using Melteria.ITPanel.Logic;
using Melteria.ITPanel.View;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ops
{
    // The IT (tester) panel, held by the map and game scenes: ITPanelController shows its button only when the server config holds
    // "debugPanel": true and the loading screen is hidden; the button opens the groups ITGroupFabric builds, each row a view loaded
    // from Resources by its type name, and a row's click runs its command into the controllers.
    [Collection("Engine")]
    public class ITPanelTests
    {
        [Fact]
        public void WithDebugPanelOnTheProfileGroupsLivesCommandTakesALife()
        {
            // The server's config is kept when it arrives and read at the next launch.
            string data = OpsRun.NewDataFolder("{\"values\":{\"debugPanel\":true}}");
            GameRun first = GameRun.Start(data);
            Assert.True(first.StepUntil(() => ConfigManager() != null && ConfigManager().DateLastSynch != string.Empty, 20f));
            first.Stop();
            GameRun run = GameRun.Start(data);
            try
            {
                Assert.True(OpsRun.StepUntilPlay(run), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => !CalveVel.Controller.LoadingController.Instance.Showed, 30f));
                // The map scene holds the panel: the program itself made it.
                Assert.True(Singleton<ITPanelController>.Exist);
                Assert.True(Singleton<ITPanelController>.Instance.IsActive);

                run.Click("ITButton");
                run.Step(2);
                Click(Row<ITGroupView>("Профиль"));
                run.Step(2);
                int before = PermanentSingleton<EnergyController>.Instance.Energy;
                Click(Row<ITButtonView>("Изменить жизни на (" + before + ") -1"));
                run.Step(2);

                Assert.Equal(before - 1, PermanentSingleton<EnergyController>.Instance.Energy);
                Assert.NotNull(Row<ITButtonView>("Изменить жизни на (" + (before - 1) + ") -1"));
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void WithoutDebugPanelTheButtonStaysHidden()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(OpsRun.StepUntilPlay(run), run.ActiveSceneName);
                GameObject panel = GameObject.Find("ITPanel");
                Assert.NotNull(panel);
                Assert.False(Singleton<ITPanelController>.Instance.IsActive);
                Assert.False(panel.transform.Find("View/ITButton").gameObject.activeSelf);
            }
            finally
            {
                run.Delete();
            }
        }

        static BubbleBirds5.ServerConfig.Logic.IServerConfigManager ConfigManager()
        {
            return PermanentSingleton<BubbleBirds5.ServerConfig.Logic.ConfigController>.Instance.ConfigManager;
        }

        // The active row of that view type whose label reads the text.
        static T Row<T>(string label) where T : Component
        {
            return Object.FindObjectsOfType<T>().FirstOrDefault(v => v.GetComponentsInChildren<UILabel>().Any(l => l.text == label));
        }

        static void Click(Component row)
        {
            Assert.NotNull(row);
            row.GetComponentInChildren<UIButton>().SendMessage("OnClick");
        }
    }
}
