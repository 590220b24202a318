using System.Linq;
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using Game.Tests.Offers;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    // Challenges and collections as the boot loads them (InitializeManager: Challenges.json, Collections.json
    // from the server), driven by the game's own events, their rewards reaching the loaded profile.
    [Collection("Engine")]
    public class ChallengeCollectionTests
    {
        private static double Coins()
        {
            return PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
        }

        // The reward announcement: UIRewardApplyManager's effect item, shown while a reward batch plays.
        internal const string Announcement = "UIRewardApplyManager/AttachPoint/ApplyRewardItem(Clone)";

        internal static string Announced(string label)
        {
            return GameObject.Find(Announcement + "/" + label).GetComponent<UILabel>().text;
        }

        [Fact]
        public void FiftyRedLaunchesCompleteTheChallengeAndItsCoinsReachTheProfile()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                var controller = PermanentSingleton<ChallengesController>.Instance;
                Assert.True(run.StepUntil(() => controller.AllChallenges.Count > 0, 10f));
                Challenge challenge = controller.GetChallengeByID("launchRedBirds");
                double before = Coins();

                for (int i = 0; i < 49; i++)
                    GEvents.Report(new GE_Game.LaunchBird { type = BulletType.Red });
                GEvents.Report(new GE_Game.LaunchBird { type = BulletType.Blue });
                Assert.False(challenge.ActiveCondition.IsCompleteCondition);
                GEvents.Report(new GE_Game.LaunchBird { type = BulletType.Red });
                Assert.True(challenge.ActiveCondition.IsCompleteCondition);
                Assert.Contains(challenge, controller.CurrentCompletedChallenges);

                challenge.GetReward();
                Assert.Equal(before + 100, Coins());
                Assert.Equal(1, challenge.ActiveCondition.Level);
                Assert.Equal(1, PermanentSingleton<ProfileController>.Instance.Current.Challenges.GetDataChallenge("launchRedBirds").Level);
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }

        // A stars-on-level condition for level 1 (the one the first launch opens) holding 3 stars: a
        // later result of 2 stars there keeps 3.
        [Fact]
        public void AStarsOnLevelConditionKeepsItsHigherProgress()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                BaseChallengeCondition condition = ChallengesController.GetConditionByType("getstarsonlevel");
                condition.InitCondition("starsOnLevel", Boomlagoon.JSON.JSONObject.Parse("{\"needResult\":{\"level\":1,\"number\":3}}"), new ParamChallengeCondition { progress = 3 });
                condition.InitCallback();
                GEvents.Report(new GE_Challenges.GetStars { NumberDeltaStars = 2, NumberOnLevel = 2 });
                Assert.Equal(3, condition.ProgressCondition.curValue);
                condition.OnDestroy();
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }
            // The fruit set of Collections.json: five items, 300 coins for a full set.
        private static readonly TypeReward[] Fruit = { TypeReward.apple, TypeReward.banana, TypeReward.kiwi, TypeReward.blueberry, TypeReward.orange };

        [Fact]
        public void CollectionItemsGivenAsRewardsAreKeptAndAFullSetGivesItsReward()
        {
            GameRun run = GameRun.Start();
            string folder = run.DataFolder;
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                var collections = PermanentSingleton<CollectionsController>.Instance;
                ICollection fruit = collections.GetCollection(CollectionsType.fruit);
                var rewards = PermanentSingleton<RewardApplyController>.Instance;

                rewards.ApplyReward(TypeReward.apple, 2);
                foreach (TypeReward item in Fruit.Skip(1).Take(3))
                    rewards.ApplyReward(item, 1);
                Assert.Equal(2, collections.RewardController.GetItemsCount(CollectionItemType.apple));
                Assert.Equal(4, fruit.FoundItems);
                Assert.False(fruit.IsCollected());
                // The reward window reads the count from before the grant.
                Assert.Equal(0, rewards.GetCurrentNumberReward(TypeReward.orange));

                rewards.ApplyReward(TypeReward.orange, 1);
                Assert.True(fruit.IsCollected());
                Assert.Equal(1, fruit.FullSetCount);
                run.Pause();
                run.Stop();

                // The next launch reads the items back from the saved profile.
                run = GameRun.Start(folder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                collections = PermanentSingleton<CollectionsController>.Instance;
                fruit = collections.GetCollection(CollectionsType.fruit);
                Assert.True(fruit.IsCollected());
                double before = Coins();

                // The collections window's "get reward" (CollectionsView): the set's coins, one of each item spent.
                collections.RewardController.OnRewardApplied(fruit);
                Assert.Equal(before + 300, Coins());
                Assert.Equal(1, collections.RewardController.GetItemsCount(CollectionItemType.apple));
                Assert.Equal(0, collections.RewardController.GetItemsCount(CollectionItemType.kiwi));
                Assert.False(fruit.IsCollected());
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }

        // Levels 2-5 won with three stars complete allStarsLevels' first level (Challenges.json: 200 coins and an apple).
        // The map's challenges button opens the challenges window, whose row claims the reward; the apple then
        // shows in the collections window opened from the map's collection button. A challenge completed on the map
        // posts a notice whose tap opens the window too.
        [Fact]
        public void AChallengeRewardIsClaimedFromTheMapsWindowAndItsCollectionItemShowsInTheCollections()
        {
            GameRun run = OfferTests.BootToMapAtLevel(5);
            try
            {
                // The daily bonus, due on this launch, is claimed first.
                Assert.True(run.StepUntil(() => GameObject.Find("DailyBonusView") != null, 10f), run.Screen());
                run.Click("DailyBonusView/_btnClaimAward");
                run.Step(30);
                Assert.Equal("1", GameObject.Find("ChallengesButton/Count").GetComponent<UILabel>().text);
                double before = Coins();
                run.Click("ChallengesButton");
                Assert.True(run.StepUntil(() => GameObject.Find("ChallengesView/ActiveTab/Scroll/Grid/Item(Clone)/btnGetReward") != null, 10f), run.Screen());
                run.Click("ChallengesView/ActiveTab/Scroll/Grid/Item(Clone)/btnGetReward");
                run.Step(5);
                Assert.Equal(before + 200, Coins());
                // The reward is announced with the challenge's title after the daily bonus's (the coins, then the apple); the announcement ends and
                // frees the window queue for the starter pack's news.
                Assert.True(run.StepUntil(() => GameObject.Find(Announcement) != null && Announced("Add") == "+200", 10f), run.Screen());
                Assert.Equal("Star collector", Announced("Title"));
                Assert.Null(GameObject.Find("UIController/OfferNewsView"));
                Assert.True(run.StepUntil(() => GameObject.Find(Announcement) == null, 20f), run.Screen());
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/OfferNewsView") != null, 5f), run.Screen());
                run.Click("OfferNewsView/_btnClose");
                var collections = PermanentSingleton<CollectionsController>.Instance;
                Assert.Equal(1, collections.RewardController.GetItemsCount(CollectionItemType.apple));
                Assert.Equal(1, PermanentSingleton<ProfileController>.Instance.Current.Challenges.GetDataChallenge("allStarsLevels").Level);

                // The rest of the fruit set, then the collections window: the apple card is open, the set's reward button gives its coins.
                foreach (TypeReward item in Fruit.Skip(1))
                    PermanentSingleton<RewardApplyController>.Instance.ApplyReward(item, 1);
                run.Click("ChallengesView/_CloseButton");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/ChallengesView") == null, 10f), run.Screen());

                // A challenge completed on the map posts its notice (OwnNotificationManager); a tap on it opens the window.
                for (int i = 0; i < 50; i++)
                    GEvents.Report(new GE_Game.LaunchBird { type = BulletType.Red });
                Assert.True(run.StepUntil(() => GameObject.Find("OwnNotificationManager/StartPoint/Notification") != null, 10f), run.Screen());
                run.Click("OwnNotificationManager/StartPoint/Notification");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/ChallengesView") != null, 10f), run.Screen());
                run.Click("ChallengesView/_CloseButton");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/ChallengesView") == null, 10f), run.Screen());
                // The collections window waits in the window queue for the fruit's announcements to end.
                Assert.True(run.StepUntil(() => GameObject.Find(Announcement) == null, 30f), run.Screen());
                run.Click("CollectionButton");
                const string FruitView = "CollectionsView/Grid/CollectionView(Clone)";
                Assert.True(run.StepUntil(() => GameObject.Find(FruitView) != null, 10f), run.Screen());
                Assert.NotNull(GameObject.Find(FruitView + "/Items/Item1/CollectionItemView(Clone)/_openedItem"));
                Assert.Equal("x1", GameObject.Find(FruitView + "/Items/Item1/CollectionItemView(Clone)/_countLabel").GetComponent<UILabel>().text);
                before = Coins();
                run.Click(FruitView + "/_rewardButton");
                run.Step(5);
                Assert.Equal(before + 300, Coins());
                Assert.Equal(0, collections.RewardController.GetItemsCount(CollectionItemType.apple));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
