using BubbleBirds5.Controller;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.View.Shop;
using CalveVel.Profile;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Offers
{
    // The starter pack (Offers.json: past level 5, a day long) opens on the map with its timer.
    [Collection("Engine")]
    public class OfferTests
    {
        static bool Shown(string name)
        {
            GameObject view = GameObject.Find(name);
            return view != null && view.activeInHierarchy;
        }

        // A first launch, then progress up to the given level saved, then the next launch on the map.
        internal static GameRun BootToMapAtLevel(int lastLevel)
        {
            GameRun first = GameRun.Start();
            Assert.True(first.Boot(), first.ActiveSceneName);
            for (int level = 2; level <= lastLevel; level++)
                ProfileController.Instance.Current.GetProgress().AddLevelProgress("Level " + level, 3, 1000);
            // A player this far has been through the map's tutorials.
            ProfileController.Instance.Current.Tutorial.AddStrip("Tutorial_FirstLoading");
            ProfileController.Instance.Current.Tutorial.AddStrip("TutorialMapStartLevelCompleted");
            ProfileController.Instance.SaveProfileLocally();
            first.Stop();
            GameRun run = GameRun.Start(first.DataFolder);
            Assert.True(run.Boot(), run.ActiveSceneName);
            return run;
        }

        [Fact]
        public void TheStarterPackIsShownWithItsTimerAndTheShopOpensOnTheOffersTabListingItAlone()
        {
            GameRun run = BootToMapAtLevel(6);
            try
            {
                // The show queue opens the daily bonus first (it is due too); claiming it lets the offer follow.
                Assert.True(run.StepUntil(() => Shown("DailyBonusView") || Shown("OfferNewsView"), 10f), run.Screen());
                if (Shown("DailyBonusView"))
                    run.Click("DailyBonusView/_btnClaimAward");
                Assert.True(run.StepUntil(() => Shown("OfferNewsView"), 10f), run.Screen());
                string screen = run.Screen();
                Assert.Contains("OfferNewsItemBoy(Clone)", screen);
                Assert.Matches("_lbTimer \"2[34]:[0-9][0-9]:[0-9][0-9]\"", screen);
                run.Click("OfferNewsView/_btnClose");
                run.Step(10);
                run.Click("_addCurrencyButton");
                // The shop opens on the offers tab, whose one place holds the starter pack.
                Assert.True(run.StepUntil(() => GameObject.Find("OffersTab/Content/Anchor/00_ShopItem_starter_pack") != null, 10f), run.Screen());
                Assert.True(Shown("OffersTab/Content"));
                // The store's price (the stand-in's 0.99) reaches the pack here and in the coins tab,
                // which lists the same pack parsed apart.
                Assert.True(run.StepUntil(() => Object.FindObjectOfType<ShopItemView>().ShopItem.ShopItemInfo.Cost == 0.99f, 10f));
                // None of the coins tab's packs shows beside it; that tab's table shows its three.
                Assert.Single(Object.FindObjectsOfType<ShopItemView>());
                run.Click("CoinsTab/_tabBtn");
                run.Step(10);
                ShopItemView[] packs = Object.FindObjectsOfType<ShopItemView>();
                Assert.Equal(3, packs.Length);
                Assert.All(packs, pack => Assert.Equal("Table", pack.transform.parent.name));
                Assert.Equal(0.99f, Assert.Single(packs, pack => pack.ShopItem.Id == "starter_pack").ShopItem.ShopItemInfo.Cost);
            }
            finally
            {
                run.Delete();
            }
        }

        // An offer added to a profile saved without offers sends its changes for saving.
        [Fact]
        public void AnOfferAddedToAProfileSavedWithoutOffersSendsItsChanges()
        {
            using (GameRun run = GameRun.Start())
            {
                Assert.True(run.Boot());
                Profile profile = Profile.Parse("{}");
                int changes = 0;
                profile.Offers.SerializablePropertyChanged += (component, operation) => changes++;
                StarterPackData data = new StarterPackData();
                profile.Offers.AddOfferData(new OfferData("starter_pack", data));
                data.CountLoseHeart = 1;
                Assert.Equal(1, changes);
            }
        }
    }
}
