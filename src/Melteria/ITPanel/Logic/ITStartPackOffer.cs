/*
 * A debug button that starts a chosen offer, optionally within a group, through the offers
 * controller's test hook.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Offers.Logic;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITStartPackOffer : ITButton
    {
        string _idOffer = string.Empty;
        string _idGroup = string.Empty;

        public ITStartPackOffer(string label, string idOffer, string idGroup = "")
        {
            // Example: label "Start", offer "pack1" and the default empty group give "Start -
            // pack1 : ".
            Label = string.Format("{0} - {1} : {2}", label, idOffer, idGroup);
            _idOffer = idOffer;
            _idGroup = idGroup;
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
            PermanentSingleton<OffersController>.Instance.TestStartOffer(_idOffer, _idGroup);
        }
    }
}
