/*
 * Drives the settings window. Two tests build its controller and views from a JSON object tree and
 * call Show with the current profile, and one reaches it through the map's button. Switches are
 * checked through the profile's player settings, which a second launch on the same data folder
 * reads back. The FAQ, credits and tutorial label are checked through the screen text.
 */
using System.IO;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Settings;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class SettingsTests
    {
        // The map scene's settings root, as the Menu scene holds it: the controller with its views (blank
        // views, buttons and item prefabs are filled in as the scene is loaded).
        const string SettingsRoot = @"{ ""name"": ""SettingsController"",
  ""components"": [ { ""type"": ""BubbleBirds5.Controller.Settings.SettingsController"", ""fields"": { ""_faqView"": ""@SettingsController/FAQ"", ""_creditsView"": ""@SettingsController/Credits"", ""_settingsView"": ""@SettingsController/_settingsView"" } } ],
  ""children"": [
    { ""name"": ""FAQ"", ""active"": false, ""components"": [ { ""type"": ""BubbleBirds5.View.Settings.FAQ.FAQView"", ""fields"": { ""_prefabFAQItem"": ""res:Settings/FAQItem"" } } ] },
    { ""name"": ""_settingsView"", ""components"": [ { ""type"": ""BubbleBirds5.View.Settings.SettingsView"", ""fields"": { ""_movePart"": ""@SettingsController/_settingsView/_movePart"", ""_objSelectLang"": ""@SettingsController/_settingsView/_movePart/SelectLang"" } } ], ""children"": [ { ""name"": ""_movePart"", ""children"": [ { ""name"": ""SelectLang"" } ] } ] },
    { ""name"": ""Credits"", ""active"": false, ""components"": [ { ""type"": ""BubbleBirds5.View.Settings.CreditsView"", ""fields"": { ""_creditsGroupPrefab"": ""res:Settings/CreditsGroup"", ""_creditsItemPrefab"": ""res:Settings/CreditsItem"" } } ] } ] }";

        /// <summary>
        /// Needs the profile already loaded, as SocialStart.Start does, because Show reads the
        /// current profile's settings and user; in the tree, field values starting with "@" name
        /// objects of the same tree by path.
        /// </summary>
        static void OpenSettings()
        {
            ObjectBuilder.Build(SettingsRoot, false);
            Singleton<SettingsController>.Instance.Show(ProfileController.Instance.Current.Settings, ProfileController.Instance.Current.User);
        }

        [Fact]
        public void SoundAndMusicSwitchedOffStayOffOnTheNextStart()
        {
            // Both launches share this folder: the first using block only stops its run, leaving
            // the saved settings in place for the second launch, which then deletes the folder.
            string folder = Path.Combine(Path.GetTempPath(), "social-settings-" + Path.GetRandomFileName());
            using (GameRun run = SocialStart.Start(folder))
            {
                OpenSettings();
                run.Step(10);
                run.Click("SettingsController/_settingsView/_soundButton");
                run.Click("SettingsController/_settingsView/_musicButton");
                run.Step(2);
                // Checked before the run stops, so this shows that the click itself changed the
                // stored setting.
                Assert.False((bool)ProfileController.Instance.Current.Settings.GetPlayerSettings("sound"));
            }
            using (GameRun run = SocialStart.Start(folder))
            {
                var settings = ProfileController.Instance.Current.Settings;
                // Read straight after the second start, so these values can only come from what
                // the first launch saved.
                Assert.False((bool)settings.GetPlayerSettings("sound"));
                Assert.False((bool)settings.GetPlayerSettings("music"));
                run.Delete();
            }
        }

        // The map's settings button opens the window with its tutorial mode named; the language selector
        // stays hidden, as the build shows no language button.
        [Fact]
        public void TheMapsSettingsOpenWithTheTutorialModeAndWithoutTheLanguageSelector()
        {
            GameRun run = SocialStart.ToMap();
            try
            {
                run.Click("UIController/MapMenuView/SettingsButton");
                run.Step(30);

                Assert.Contains("_tutorialLabel \"Tutorials: always\"", run.Screen());
                // GameObject.Find returns only active objects, so the inactive SelectLang child is
                // reached through its parent's transform instead.
                Assert.False(GameObject.Find("SettingsController/_settingsView/_movePart").transform.Find("SelectLang").gameObject.activeInHierarchy);
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void TheFaqAndCreditsOpenWithTheirEntries()
        {
            using (GameRun run = SocialStart.Start())
            {
                OpenSettings();
                run.Step(10);
                // Both buttons are tapped in the same frame; the 30 frames that follow let both
                // windows fill in their entries before the screen is read.
                run.Click("SettingsController/_settingsView/_helpButton");
                run.Click("SettingsController/_settingsView/_creditsButton");
                run.Step(30);

                string screen = run.Screen();
                Assert.Contains("How does energy refill?", screen);
                Assert.Contains("Community Testers", screen);
            }
        }
    }
}
