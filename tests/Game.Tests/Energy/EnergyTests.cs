using System;
using System.IO;
using System.Reflection;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.Settings;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Currency;
using Game.Tests.Shop;
using Game.Tests.Support;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Model.Permanents;
using CalveVel.Helpers.Time;
using UnityEngine;
using Xunit;

namespace Game.Tests.Energy
{
    // Energy in the booted game (map, refill popup, levels started from the map), and one rule
    // through the controllers set up as the boot sets them up (logger, profile, temporary items,
    // EnergyController.Initialize(5, 30 min)). Server time passes through the game's
    // GE_Common.UpdateServerTime event, as TimeManager reports it.
    [Collection("Engine")]
    public class EnergyTests
    {
        static readonly DateTime Start = new DateTime(2030, 5, 1, 12, 0, 0);

        static EnergyController SetUp()
        {
            EngineLoop.Reset();
            AllowSingletonsAgain();
            EngineSettings.DataFolder = Path.Combine(Path.GetTempPath(), "energy-" + Path.GetRandomFileName());
            EngineSettings.ResourcesFolder = Path.Combine(GameRun.Root, "src", "Resources");
            PlayerPrefs.DeleteAll();
            PermanentSingleton<LoggerController>.Instance.Initialize(Melteria.Logger.Configuration.Model.ConfigTemplateManager.GetConfig("Default"), 1, "test-device", "http://127.0.0.1:1");
            ProfileController.Instance.LoadMainProfile(null);
            TemporaryItemsController.Instance.Initialize(null);
            EnergyController energy = PermanentSingleton<EnergyController>.Instance;
            energy.Initialize(5, TimeSpan.FromMinutes(30), null);
            return energy;
        }

        // Reset destroyed the singletons, whose statics still hold them (and, for the permanent
        // ones, that they were destroyed, so that none comes back while the game quits); this run
        // is a new launch.
        internal static void AllowSingletonsAgain()
        {
            foreach (Type type in typeof(EnergyController).Assembly.GetTypes())
            {
                Type baseType = type.BaseType;
                if (baseType == null || !baseType.IsGenericType || baseType.ContainsGenericParameters)
                    continue;
                Type definition = baseType.GetGenericTypeDefinition();
                if (definition != typeof(PermanentSingleton<>) && definition != typeof(Singleton<>))
                    continue;
                foreach (string name in new[] { "IsDestroed", "_isInit", "_instance" })
                {
                    FieldInfo field = baseType.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (field != null)
                        field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
                }
            }
        }

        static void ServerTime(DateTime time)
        {
            GEvents.Report(new GE_Common.UpdateServerTime { serverDateTime = time });
        }

        static void StartRound()
        {
            new DefaultGameProgressController().OnStartNewRound();
        }

        // Level 1 from the map: its button, then Play on the pre-level screen.
        internal static void PlayLevelOne(GameRun run)
        {
            run.Click("Control_Point_01/_levelButton");
            run.Step(5);
            run.Click("UIController/LoadOutView/_playButton");
            Assert.True(run.StepUntilScene("(xHD) Game", 20f), run.ActiveSceneName);
        }

        // The player's way on the map: with no lives left, Play opens the refill popup, whose buy
        // button gives them back for coins (90, GamePurchases.json); a level started from the map takes one; the server
        // time the TimeManager reports (here 30 minutes on) brings it back.
        [Fact]
        public void ALevelSpendsALifeThatComesBackOnePerSpanAndCoinsRefillThem()
        {
            GameRun run = ShopTests.BootToMap();
            try
            {
                EnergyController energy = PermanentSingleton<EnergyController>.Instance;
                Assert.Equal(4, energy.Energy);
                energy.Energy = 0;
                GameCurrency coins = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins");
                coins.Value = 100;

                run.Click("Control_Point_01/_levelButton");
                run.Step(5);
                run.Click("UIController/LoadOutView/_playButton");
                run.Step(5);
                Assert.Equal("(xHD) Menu", run.ActiveSceneName);
                run.Click("RefillEnergyController/_refillEnergyView/_buyButton");
                run.Step(5);
                Assert.Equal(5, energy.Energy);
                Assert.Equal(10, coins.Value);

                PlayLevelOne(run);
                Assert.Equal(4, energy.Energy);

                DateTime now = PermanentSingleton<TimeManager>.Instance.ServerTime;
                ServerTime(now.AddMinutes(29));
                Assert.Equal(4, energy.Energy);
                ServerTime(now.AddMinutes(31));
                Assert.Equal(5, energy.Energy);
            }
            finally
            {
                run.Delete();
            }
        }

        // The map's menu stays up when the load-out closes, and when the refill popup that Play
        // opens with no lives left closes: the lives label shows and the settings button opens
        // the settings. The refill popup stands hidden until then.
        [Fact]
        public void TheMapMenuIsThereAfterTheLoadOutAndTheRefillPopupClose()
        {
            GameRun run = ShopTests.BootToMap();
            try
            {
                Assert.DoesNotContain("_refillEnergyView", run.Screen());
                run.Click("Control_Point_01/_levelButton");
                run.Step(5);
                run.Click("UIController/LoadOutView/_closeButton");
                run.Step(5);
                Assert.Contains("_energyLabel \"4\"", run.Screen());

                PermanentSingleton<EnergyController>.Instance.Energy = 0;
                run.Click("Control_Point_01/_levelButton");
                run.Step(5);
                run.Click("UIController/LoadOutView/_playButton");
                run.Step(5);
                run.Click("RefillEnergyController/_refillEnergyView/_closeButton");
                run.Step(5);
                Assert.DoesNotContain("_refillEnergyView", run.Screen());
                Assert.Contains("_energyLabel \"0\"", run.Screen());
                run.Click("UIController/MapMenuView/SettingsButton");
                run.Step(5);
                Assert.True(Singleton<SettingsController>.Instance.SettingsView.Showed);
            }
            finally
            {
                run.Delete();
            }
        }

        // Unlimited lives (a timed perk, as rewards give it): a level started meanwhile takes no
        // life; when its time has run out the lives count is the saved one again.
        [Fact]
        public void UnlimitedLivesStopTheSpendingUntilTheyRunOut()
        {
            GameRun run = ShopTests.BootToMap();
            try
            {
                EnergyController energy = PermanentSingleton<EnergyController>.Instance;
                PermanentSingleton<PermanentController>.Instance.AddTemporaryPermanent(PermanentType.UnlimLives, TimeSpan.FromSeconds(20));
                Assert.True(run.StepUntil(() => energy.IsUnlimLives, 5f));

                PlayLevelOne(run);
                Assert.Equal(5, energy.Energy);
                run.Step(30);
                Assert.True(energy.IsUnlimLives);

                Assert.True(run.StepUntil(() => !energy.IsUnlimLives, 30f));
                Assert.Equal(4, energy.Energy);
            }
            finally
            {
                run.Delete();
            }
        }

        // Unlimited lives bought for good: a timed unlimited-lives reward removes itself at once,
        // and its last report says it is not active.
        [Fact]
        public void ATimedUnlimitedLivesRewardOverBoughtOnesIsReportedGone()
        {
            GameRun run = ShopTests.BootToMap();
            bool? reported = null;
            BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_TemporaryItem.ChangeStateActiveItem> listen =
                e => { if (e.item.Id == PermanentType.UnlimLives.ToString()) reported = e.isActive; };
            GEvents.AddListener(listen);
            try
            {
                PermanentSingleton<PermanentController>.Instance.GivePermanent(PermanentType.UnlimLives);
                PermanentSingleton<PermanentController>.Instance.AddTemporaryPermanent(PermanentType.UnlimLives, TimeSpan.FromSeconds(20));
                Assert.True(run.StepUntil(() => reported != null, 5f));
                Assert.False(reported.Value);
                Assert.False(PermanentSingleton<PermanentController>.Instance.IsTemporaryPermanent(PermanentType.UnlimLives));
            }
            finally
            {
                GEvents.RemoveListener(listen);
                run.Delete();
            }
        }

        [Fact]
        public void ALifeSpentAfterTheLivesStoodFullWaitsAWholeSpan()
        {
            EnergyController energy = SetUp();
            ServerTime(Start);
            ServerTime(Start.AddHours(2));

            StartRound();
            ServerTime(Start.AddHours(2).AddSeconds(1));
            Assert.Equal(4, energy.Energy);
            ServerTime(Start.AddHours(2).AddMinutes(30));
            Assert.Equal(5, energy.Energy);
        }
    }
}
