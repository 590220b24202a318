using System;
using System.IO;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Shop
{
    // The store as the player meets it: a second launch (the first one plays level 1) opens the
    // map, whose coin button opens the shop.
    [Collection("Engine")]
    public class ShopTests
    {
        const string Menu = "(xHD) Menu";

        // A fresh install boots into level 1; the next launch on its data opens the map.
        internal static GameRun BootToMap()
        {
            GameRun first = GameRun.Start();
            Assert.True(first.Boot(), first.ActiveSceneName);
            first.Stop();
            GameRun run = GameRun.Start(first.DataFolder);
            Assert.True(run.Boot(), run.ActiveSceneName);
            Assert.Equal(Menu, run.ActiveSceneName);
            Assert.True(run.StepUntil(() => run.Screen().Contains("_energyLabel"), 10f), run.Screen());
            return run;
        }

        static float Coins()
        {
            return ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
        }

        [Fact]
        public void TheShopOpensWithItsItemsAndARealMoneyPurchaseGrantsNothing()
        {
            GameRun run = BootToMap();
            try
            {
                float before = Coins();
                run.Click("_addCurrencyButton");
                Assert.True(run.StepUntil(() => run.Screen().Contains("01_ShopItem_coins_small"), 10f), run.Screen());
                Assert.Contains("_currencyCountLabel \" 500\"", run.Screen());
                Assert.Contains("03_ShopItem_coins_large", run.Screen());

                // The store answers unpaid: nothing is granted and the server is not asked.
                run.Click("01_ShopItem_coins_small/_buyButton");
                run.Step(30);
                Assert.Equal(before, Coins());
                Assert.Contains("_messageLabel \"The purchase could not be made.\"", run.Screen());
                string purchval = Path.Combine(run.ServerFolder, "purchval");
                Assert.False(Directory.Exists(purchval));

                // Paid by the store, the receipt goes to the server's validation, which refuses it.
                StandardPurchasingModule.TestSetNextPurchasePaid(true);
                run.Click("01_ShopItem_coins_small/_buyButton");
                Assert.True(run.StepUntil(() => Directory.Exists(purchval) && Directory.GetFiles(purchval).Length == 1, 15f), "the server was not asked");
                run.Step(30);
                Assert.Equal(before, Coins());
                Assert.Equal(0f, ProfileController.Instance.Current.ClientData.RealMoneySpent);
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
