/*
 * Drives the in-game tester panel through its own rows, as a tester would. OpenPanel and
 * OpenPanelOnMap bring a run to a scene with the panel already open. Each test then clicks a group
 * row, steps frames, clicks a command row and checks the controller or stored value the command
 * changed. Row finds a row by its label text, and Click sends OnClick to the row's button. Every
 * test deletes its run in finally, so a failed assertion does not leave the data folder behind.
 */
using System.Linq;
using BubbleBirds5.Controller;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Game;
using CodeStage.AntiCheat.ObscuredTypes;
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
            GameRun run = OpenPanel();
            try
            {
                // Two frames are stepped after each click so the rows the click brings up exist
                // before Row searches for them.
                Click(Row<ITGroupView>("Профиль"));
                run.Step(2);
                int before = PermanentSingleton<EnergyController>.Instance.Energy;
                // The command's label embeds the current lives, so the row is found by building
                // the label from the energy read just before; with 5 lives the label ends in "(5)
                // -1".
                Click(Row<ITButtonView>("Изменить жизни на (" + before + ") -1"));
                run.Step(2);

                Assert.Equal(before - 1, PermanentSingleton<EnergyController>.Instance.Energy);
                // Finding the row under the new value shows the label was rebuilt after the
                // change; 5 lives becomes a row ending in "(4) -1".
                Assert.NotNull(Row<ITButtonView>("Изменить жизни на (" + (before - 1) + ") -1"));
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void DebugGroupsSendLogUploadsTheLogToTheServer()
        {
            GameRun run = OpenPanel();
            try
            {
                Click(Row<ITGroupView>("Debug"));
                run.Step(2);
                // Counting before the click makes the check need a new upload rather than any
                // earlier one; Count gives 0 while the counters file is missing or unreadable.
                int before = OpsRun.Count(run, "logs");
                Click(Row<ITButtonView>("Отправить лог на сервер"));

                // The upload takes frames to arrive, so the run is stepped for up to 20 seconds
                // until the counter grows.
                Assert.True(run.StepUntil(() => OpsRun.Count(run, "logs") > before, 20f));
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void DebugGroupsFpsToggleShowsAndHidesTheFpsHud()
        {
            GameRun run = OpenPanel();
            try
            {
                Click(Row<ITGroupView>("Debug"));
                run.Step(2);
                // The HUD must be absent before the toggle, which is the state the final check
                // expects to return to.
                Assert.Null(GameObject.Find("HUDFPS"));
                // A checkbox row is toggled through its UIToggle, because Click only reaches a
                // UIButton.
                Row<ITCheckboxView>("FPS").GetComponentInChildren<UIToggle>().SendMessage("OnClick");

                // The scene's HUD shows and takes the counter's samples.
                Assert.True(run.StepUntil(() => run.Screen().Contains("_curFps \"Cur: "), 5f), run.Screen());

                Row<ITCheckboxView>("FPS").GetComponentInChildren<UIToggle>().SendMessage("OnClick");
                run.Step(2);
                Assert.Null(GameObject.Find("HUDFPS"));
            }
            finally
            {
                // The flag is put back to false even when an assertion fails, so the toggled
                // setting does not carry into other tests.
                BuildDataSettings.Get.showFPS = false;
                run.Delete();
            }
        }

        [Fact]
        public void GameGroupsShotsCommandTakesAShot()
        {
            GameRun run = OpenPanel();
            try
            {
                Click(Row<ITGroupView>("Игра"));
                run.Step(2);
                int before = Singleton<ShotCounter>.Instance.GetCounter();
                // The shot counter's row embeds its value the same way as the lives row; with 20
                // shots the label ends in "(20) -1".
                Click(Row<ITButtonView>("Кол. выстрелов (" + before + ") -1"));
                run.Step(2);

                Assert.Equal(before - 1, Singleton<ShotCounter>.Instance.GetCounter());
                Assert.NotNull(Row<ITButtonView>("Кол. выстрелов (" + (before - 1) + ") -1"));
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void GameGroupsWinCommandWinsTheLevel()
        {
            GameRun run = OpenPanel();
            try
            {
                Click(Row<ITGroupView>("Игра"));
                run.Step(2);
                // A new player has 0 stars on level 1, so any stars seen afterwards come from the
                // win command.
                Assert.Equal(0, PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress("Level 1").Stars);
                Click(Row<ITButtonView>("Выиграть уровень"));

                // The win plays out over frames, so the wait allows up to 30 seconds for the
                // level's stars to turn positive.
                Assert.True(run.StepUntil(() => PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress("Level 1") != null
                    && PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress("Level 1").Stars > 0, 30f));
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void OffersGroupsStartAndStopCommandsStartAndStopTheOffer()
        {
            GameRun run = OpenPanel();
            try
            {
                Click(Row<ITGroupView>("Акции"));
                run.Step(2);
                // A group row can open a nested group, so two group clicks are needed to reach the
                // start commands.
                Click(Row<ITGroupView>("Принудительно запустить"));
                run.Step(2);
                // The label names the offer type and its id; after the start exactly one offer,
                // with ID "StarterPack", must be active.
                Click(Row<ITButtonView>("Запустить - StarterPack : starterpack_01"));
                run.Step(2);
                Assert.Equal("StarterPack", Assert.Single(PermanentSingleton<OffersController>.Instance.GetActiveOffers()).ID);

                // Back leaves the nested group for the offers group, which holds the stop-all row.
                run.Click("ITPanel/View/GroupPanel/Back");
                run.Step(2);
                Click(Row<ITButtonView>("Остановить все оферы"));
                run.Step(2);
                Assert.Empty(PermanentSingleton<OffersController>.Instance.GetActiveOffers());
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void MapGroupsNextDayMovesTheDailyBonusOnADay()
        {
            GameRun run = OpenPanelOnMap();
            try
            {
                Click(Row<ITGroupView>("Карта"));
                run.Step(2);
                // The map has already read (and so seeded) the last day the bonus showed.
                Assert.True(ObscuredPrefs.HasKey("LastDayDailyBonus"));
                // The value read here is the baseline for the next-day command's change.
                int before = ObscuredPrefs.GetInt("LastDayDailyBonus", 0);
                Click(Row<ITButtonView>("Следующий день дейлика"));
                run.Step(2);

                // The command lowers the stored day by one; a stored 100 becomes 99.
                Assert.Equal(before - 1, ObscuredPrefs.GetInt("LastDayDailyBonus", 0));
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void ProfileGroupsOpenLevelsSetsTheOpenLevels()
        {
            GameRun run = OpenPanelOnMap();
            try
            {
                Click(Row<ITGroupView>("Профиль"));
                run.Step(2);
                ITSetValueView row = Row<ITSetValueView>("Открыть уровни");
                Assert.NotNull(row);
                // The count is typed into the row's input, then the row's Apply button is pressed
                // by name, because the row has its own button.
                row.GetComponentInChildren<UIInput>().value = "7";
                row.transform.Find("Apply").GetComponent<UIButton>().SendMessage("OnClick");
                run.Step(2);

                // Levels 1 to 7 are done with 3 stars; level 8 is open and not yet played.
                Assert.Equal(3, PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress("Level 7").Stars);
                // The last level progress is the first unplayed one: 7 opened levels give level 8.
                Assert.Equal(8, PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber);
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void WithoutDebugPanelTheButtonStaysHidden()
        {
            // A default start writes no server config, so "debugPanel" is never set for this run.
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(OpsRun.StepUntilPlay(run), run.ActiveSceneName);
                GameObject panel = GameObject.Find("ITPanel");
                Assert.NotNull(panel);
                Assert.False(Singleton<ITPanelController>.Instance.IsActive);
                // The panel object is in the scene but both its controller and its button stay
                // inactive.
                Assert.False(panel.transform.Find("View/ITButton").gameObject.activeSelf);
            }
            finally
            {
                run.Delete();
            }
        }

        // Launches twice on a fresh install whose server config turns "debugPanel" on (the config is kept when it
        // arrives and read at the next launch), steps into play (level 1 of a new player), and opens the panel by its button.
        static GameRun OpenPanel()
        {
            // The config must exist before the first launch so that launch fetches it.
            string data = OpsRun.NewDataFolder("{\"values\":{\"debugPanel\":true}}");
            GameRun first = GameRun.Start(data);
            // ConfigManager is checked for null before DateLastSynch is read; a non-empty sync
            // date means the config arrived, after which the first run is stopped.
            Assert.True(first.StepUntil(() => ConfigManager() != null && ConfigManager().DateLastSynch != string.Empty, 20f));
            first.Stop();
            GameRun run = GameRun.Start(data);
            Assert.True(OpsRun.StepUntilPlay(run), run.ActiveSceneName);
            Assert.True(run.StepUntil(() => !CalveVel.Controller.LoadingController.Instance.Showed, 30f));
            // The scene holds the panel: the program itself made it.
            Assert.True(Singleton<ITPanelController>.Exist);
            Assert.True(Singleton<ITPanelController>.Instance.IsActive);
            // Clicking by name assumes the button is active, which the IsActive check above bears
            // out.
            run.Click("ITButton");
            run.Step(2);
            return run;
        }

        // The map's groups: level 1 is won through the panel, the result closed, and the panel opened again on the map.
        static GameRun OpenPanelOnMap()
        {
            GameRun run = OpenPanel();
            Click(Row<ITGroupView>("Игра"));
            run.Step(2);
            Click(Row<ITButtonView>("Выиграть уровень"));
            // The win shows a result view, whose close button is awaited for up to 30 seconds
            // before it is clicked.
            Assert.True(run.StepUntil(() => GameObject.Find("UIController/ResultView/CloseButton") != null, 30f));
            run.Click("UIController/ResultView/CloseButton");
            Assert.True(run.StepUntilScene("(xHD) Menu", 30));
            // The map's own loading screen must hide again before the panel button is clicked.
            Assert.True(run.StepUntil(() => !CalveVel.Controller.LoadingController.Instance.Showed, 30f));
            run.Click("ITButton");
            run.Step(2);
            return run;
        }

        static BubbleBirds5.ServerConfig.Logic.IServerConfigManager ConfigManager()
        {
            return PermanentSingleton<BubbleBirds5.ServerConfig.Logic.ConfigController>.Instance.ConfigManager;
        }

        // The active row of that view type whose label reads the text.
        static T Row<T>(string label) where T : Component
        {
            // FindObjectsOfType only returns active objects, so rows of closed groups never match.
            // The label must match exactly on any child label, and when no row matches the result
            // is null.
            return Object.FindObjectsOfType<T>().FirstOrDefault(v => v.GetComponentsInChildren<UILabel>().Any(l => l.text == label));
        }

        static void Click(Component row)
        {
            Assert.NotNull(row);
            // The click is delivered as an OnClick message to the row's first UIButton, not as a
            // pointer event.
            row.GetComponentInChildren<UIButton>().SendMessage("OnClick");
        }
    }
}
