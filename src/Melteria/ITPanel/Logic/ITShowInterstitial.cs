/*
 * A debug button, available only while the ad controller exists, that asks it to show full-screen
 * ads.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Controller;

using BubbleBirds5.Controller;

namespace Melteria.ITPanel.Logic
{
    public class ITShowInterstitial : ITButton
    {
        public ITShowInterstitial(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return PermanentSingleton<ADController>.Exist; }
        }

        protected override void OnClick()
        {
            PermanentSingleton<ADController>.Instance.ShowFullScreenADs();
        }
    }
}
