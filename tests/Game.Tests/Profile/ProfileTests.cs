using System;
using System.IO;
using Boomlagoon.JSON;
using BubbleBirds5.Controller;
using CalveVel.Model.Currency;
using CalveVel.Model.Rewards;
using CalveVel.Profile;
using UnityEngine;
using Xunit;

namespace Game.Tests.Profile
{
    [Collection("Engine")]
    public class ProfileTests
    {
        [Fact]
        public void AComponentReadsBackWhatItWrote()
        {
            var energy = new EnergyComponent();
            energy.Init(7, TimeSpan.FromMinutes(30));
            energy.Value = 3;
            energy.LastEnergyTime = new DateTime(2020, 1, 2, 3, 4, 5);
            var written = new JSONObject();
            energy.ToJSON(written);

            var copy = new EnergyComponent();
            copy.Init(JSONObject.Parse(written.ToString()));

            Assert.Equal(3, copy.Value);
            Assert.Equal(energy.LastEnergyTime, copy.LastEnergyTime);
            var rewritten = new JSONObject();
            copy.ToJSON(rewritten);
            Assert.Equal(written.ToString(), rewritten.ToString());
        }

        [Fact(Skip = "needs the profile controller's scene set-up (boot job)")]
        public void ACoinRewardRaisesTheProfilesCoins()
        {
            EngineSettings.DataFolder = Path.Combine(Path.GetTempPath(), "profile-" + Path.GetRandomFileName());
            ProfileController.Instance.LoadMainProfile(null);
            GameCurrency coins = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins");
            float before = coins.Value;

            var reward = new GameCurrency("goldCoins");
            reward.Value = 150;
            RewardApplier.Default.ApplyReward(CurrencyReward.Create(reward));

            Assert.Equal(before + 150, coins.Value);
        }
    }
}
