using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.RewardAds.Controller;
using BubbleBirds5.RewardAds.View;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Game.Tests.Offers;
using Game.Tests.Shop;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ads
{
    // A level won from the map ends with an interstitial, unless the player holds no-ads; the banner likewise.
    [Collection("Engine")]
    public class InterstitialTests
    {
        const string Shown = "[Ad network stand-in] ShowFullScreenAd(Interstitial)";

        // A level of one red pair, opened as the map's Play opens a loaded level; one shot under the
        // pair clears the board (the board's cells as tests/Game.Tests/Game/PlayLevelTests.cs measures them).
        static void WinALevel(GameRun run)
        {
            PermanentSingleton<LevelController>.Instance.CurrentLevel = Level.Parse(
                "{ \"ID\": \"Level 2\", \"Type\": \"Normal\", \"Goal\": \"Cages\", \"Balls\": 5, \"Hard\": -1, \"Stars\": { \"1\": 10, \"2\": 20, \"3\": 30 }, \"PowerUps\": [], " +
                "\"GameBoard\": { \"Elements\": [ { \"Element\": \"ColorBird\", \"ID\": \"T-0-4\", \"Center\": { \"X\": 0, \"Y\": 4 }, \"Color\": \"Red\" }, " +
                "{ \"Element\": \"ColorBird\", \"ID\": \"T-0-5\", \"Center\": { \"X\": 0, \"Y\": 5 }, \"Color\": \"Red\" } ] } }");
            NavigationManager.Instance.Next("(xHD) Game");
            Assert.True(run.StepUntil(() => GameBoardTable.Exist && GameBoardTable.Instance.GetRowsCount() > 0, 30));
            // Level 2's tutorial popup waits for its OK.
            run.Step(60);
            run.Click("TutorialController/TutorialPopup/OkButton");
            Assert.True(run.StepUntil(() => GameEventManager.Instance.GameboardMouseDrag != null, 20));
            run.Step(30);

            global::Game.Tests.Game.PlayLevelTests.Shoot(run, -535.5f + 51f + 102f * 4, 797.7f);
            Assert.True(run.StepUntil(() => GameBoardManager.Instance.GetBirdsCounter() == 0, 10f));
            run.Step(300);
        }

        [Fact]
        public void AWonLevelShowsAnInterstitialUnlessNoAdsIsHeld()
        {
            GameRun run = ShopTests.BootToMap();
            try
            {
                WinALevel(run);
                Assert.Contains(Shown, run.Log);
            }
            finally
            {
                run.Delete();
            }

            run = ShopTests.BootToMap();
            try
            {
                PermanentSingleton<PermanentController>.Instance.GivePermanent(PermanentType.NoAds);
                WinALevel(run);
                Assert.DoesNotContain(Shown, run.Log);
            }
            finally
            {
                run.Delete();
            }
        }

        // The map shows the banner from level 5 on (BannerVisibilityManager, AdEnableChecker); no-ads hides it.
        [Fact]
        public void TheMapShowsTheBannerFromLevelFiveAndNoAdsHidesIt()
        {
            const string Banner = "[Ad network stand-in] IsBannerVisible = True";
            const string NoBanner = "[Ad network stand-in] IsBannerVisible = False";
            GameRun run = OfferTests.BootToMapAtLevel(4);
            try
            {
                Assert.True(run.StepUntil(() => run.Screen().Contains("_energyLabel"), 10f), run.Screen());
                run.Step(30);
                Assert.DoesNotContain(Banner, run.Log);
            }
            finally
            {
                run.Delete();
            }

            run = OfferTests.BootToMapAtLevel(5);
            try
            {
                Assert.True(run.StepUntil(() => run.Log.Contains(Banner), 20f));
                Assert.DoesNotContain(NoBanner, run.Log);
                PermanentSingleton<PermanentController>.Instance.GivePermanent(PermanentType.NoAds);
                Assert.Contains(NoBanner, run.Log);
            }
            finally
            {
                run.Delete();
            }
        }

        // The map's reward-video box (UIBtnAdsReward): asked, the ad stand-in plays the video, then the box window
        // (AdsRewardWindow) shows its prizes, mixes them and lets one box be picked; a first box always holds 100 coins
        // (PrefabData/DataRewardAdsController), given at the end of the show.
        [Fact]
        public void TheRewardVideoBoxGivesItsRewardAfterTheVideo()
        {
            GameRun run = ShopTests.BootToMap();
            try
            {
                float before = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                run.Click("AdsRewardButton");
                run.Step(5);
                run.Click("_messageBoxViewSwitched/_okButton");
                Assert.True(run.StepUntil(() => run.Log.Contains("[Ad network stand-in] ShowFullScreenAd(RewardVideo)"), 5f));
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/AdsRewardWindow") != null, 20f), run.Screen());
                UITableAdsReward table = GameObject.Find("AdsRewardWindow/Table").GetComponent<UITableAdsReward>();
                Assert.True(run.StepUntil(() => table.StateTable == StateAdsReward.shooseReward, 15f), table.StateTable.ToString());
                run.Click("AdsRewardWindow/Table/Point2/Box(Clone)/Open");
                Assert.Equal(StateAdsReward.afterChooseReward, table.StateTable);
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/AdsRewardWindow") == null, 15f), run.Screen());
                Assert.Equal(before + 100, PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value);
                Assert.True(PermanentSingleton<RewardsAdsController>.Instance.IsAlreadyShowAdsReward);
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
