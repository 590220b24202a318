/*
 * A debug button, always available, that stops the current offers through the offers controller.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Offers.Logic;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITStopPackOffer : ITButton
    {
        public ITStopPackOffer(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return true; }
        }

        public override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnClick()
        {
            PermanentSingleton<OffersController>.Instance.StopOffers();
        }
    }
}
