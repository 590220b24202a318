using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Engine
{
    [Collection("Engine")]
    public class PlayerPrefsTests
    {
        [Fact]
        public void SavedValuesSurviveAReloadOfTheFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "engine-prefs-" + Path.GetRandomFileName());
            EngineSettings.DataFolder = folder;
            PlayerPrefs.SetInt("launches", 3);
            PlayerPrefs.SetString("name", "tab\there");
            PlayerPrefs.SetFloat("volume", 0.5f);
            PlayerPrefs.Save();

            EngineSettings.DataFolder = folder;
            Assert.Equal(3, PlayerPrefs.GetInt("launches"));
            Assert.Equal("tab\there", PlayerPrefs.GetString("name"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("volume"));
            Assert.Equal(0, PlayerPrefs.GetInt("name"));
            Assert.False(PlayerPrefs.HasKey("missing"));
            Directory.Delete(folder, true);
        }
    }
}
