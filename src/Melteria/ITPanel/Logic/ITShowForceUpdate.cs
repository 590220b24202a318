/*
 * Menu-only test-panel button that, on each click, builds a new ForceUpdateManagerMock from the
 * config manager and the UI controller and calls Initialize on it with null.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.ForceUpdate.Logic;
using BubbleBirds5.ServerConfig.Logic;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITShowForceUpdate : ITButton
    {
        public ITShowForceUpdate(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.menu; }
        }

        protected override void OnClick()
        {
            var forseUpdate = new ForceUpdateManagerMock(PermanentSingleton<ConfigController>.Instance.ConfigManager, Singleton<UIController>.Instance);
            forseUpdate.Initialize(null);
        }
    }
}
