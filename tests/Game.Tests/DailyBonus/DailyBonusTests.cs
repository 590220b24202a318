using BubbleBirds5.Controller;
using BubbleBirds5.Controller.DailyBonus;
using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;
using CodeStage.AntiCheat.ObscuredTypes;
using Game.Tests.Meta;
using Game.Tests.Offers;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.DailyBonus
{
    // The daily bonus (PrefabData/DataRewardDailyBonuse: 50 coins, a bomb, 100 coins) opens on the
    // map for a player past level 4, once a day, and steps to the next day's reward when claimed.
    [Collection("Engine")]
    public class DailyBonusTests
    {
        static bool Shown(string name)
        {
            GameObject view = GameObject.Find(name);
            return view != null && view.activeInHierarchy;
        }

        static bool BonusShown()
        {
            return Shown("DailyBonusView");
        }

        static float Coins()
        {
            return ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
        }

        [Fact]
        public void TheBonusIsGivenOnceADayAndCountsTheDays()
        {
            // A player who has reached level 5.
            GameRun run = OfferTests.BootToMapAtLevel(5);
            try
            {
                Assert.True(run.StepUntil(BonusShown, 10f), run.Screen());
                float before = Coins();
                run.Click("DailyBonusView/_btnClaimAward");
                run.Step(10);
                Assert.False(BonusShown());
                Assert.Equal(before + 50, Coins());
                Assert.Equal(1, ObscuredPrefs.GetInt("StorageDay_Default"));
                // The reward is announced, then the announcement ends.
                Assert.Equal("Coins", ChallengeCollectionTests.Announced("Title"));
                Assert.Equal("+50", ChallengeCollectionTests.Announced("Add"));
                Assert.True(run.StepUntil(() => !Shown(ChallengeCollectionTests.Announcement), 10f), run.Screen());

                // The show queue goes on to the starter pack's news; closing it ends the queue.
                Assert.True(run.StepUntil(() => Shown("OfferNewsView"), 5f), run.Screen());
                run.Click("OfferNewsView/_btnClose");
                run.Step(10);

                // Back in the app the same day: nothing more.
                run.Pause();
                run.Resume();
                run.Step(60);
                Assert.False(BonusShown());

                // The next day it opens again, on the second day's reward.
                ClaimTheNextDaysBonus(run);
                Assert.Equal(before + 50, Coins());
                Assert.Equal(2, ObscuredPrefs.GetInt("StorageDay_Default"));
            }
            finally
            {
                run.Delete();
            }
        }

        // The next day, back in the app: the bonus window opens again and its reward is claimed.
        private static void ClaimTheNextDaysBonus(GameRun run)
        {
            Singleton<DailyBonusController>.Instance.TestNextDay();
            run.Pause();
            run.Resume();
            Assert.True(run.StepUntil(BonusShown, 10f), run.Screen());
            run.Click("DailyBonusView/_btnClaimAward");
            run.Step(10);
        }

        // A reward video watched from the bonus window (its double button) doubles the day's reward.
        [Fact]
        public void ARewardVideoDoublesTheBonus()
        {
            GameRun run = OfferTests.BootToMapAtLevel(5);
            try
            {
                Assert.True(run.StepUntil(BonusShown, 10f), run.Screen());
                float before = Coins();
                run.Click("DailyBonusView/_doubleButton");
                run.Step(10);
                Assert.Contains("[Ad network stand-in] ShowFullScreenAd(RewardVideo)", run.Log);
                Assert.False(BonusShown());
                Assert.Equal(before + 100, Coins());
                Assert.True(run.StepUntil(() => !Shown(ChallengeCollectionTests.Announcement), 10f), run.Screen());
                Assert.True(run.StepUntil(() => Shown("OfferNewsView"), 5f), run.Screen());
                run.Click("OfferNewsView/_btnClose");
                run.Step(10);

                // The next day's bonus, claimed without a video, is given once: one bomb.
                ClaimTheNextDaysBonus(run);
                Assert.Equal("+1", ChallengeCollectionTests.Announced("Add"));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
