/*
 * A debug button that stops the current offers and then reports a set number of lost rounds with
 * the Cages goal type through the global event system.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Offers.Logic;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITNextPackOffer : ITButton
    {
        int _countLose = 0;
        string _idOffer = string.Empty;

        public ITNextPackOffer(string label, int countLose)
        {
            Label = label;
            _countLose = countLose;
        }

        public override bool IsAvaliable
        {
            get { return true; }
        }
        
        

        protected override void OnClick()
        {
            // The offers are stopped before any loss is reported.
            PermanentSingleton<OffersController>.Instance.StopOffers();

            // A zero or negative _countLose reports no losses, so only the stop happens.
            for(int i = 0;i < _countLose;i++)
            {
                EndRoundGame e = new EndRoundGame();
                e.sender = this;
                e.isWin = false;
                e.type = BubbleBirds5.Model.Level.LevelGoal.Cages;
                GEvents.Report(e);
            }
        }

    }
}
