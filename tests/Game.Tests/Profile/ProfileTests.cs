using System;
using Boomlagoon.JSON;
using CalveVel.Profile;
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
    }
}
