/*
 * A debug button that adds a fixed amount to the player's energy, clamped to 0..5, and shows the
 * current energy in its label. The label refreshes on click and on every UpdateEnergy event while
 * listening, which starts in OnShow and stops in Dispose.
 */
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Profile;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITChangeEnergy : ITButton
    {
        int _number = 0;
        /// <summary>
        /// Raw caption only; Label itself is built in UpdateLabel and stays unset until OnShow.
        /// </summary>
        string _label = string.Empty; 
            
        public ITChangeEnergy( string label, int number)
        {
            _label = label;
            _number = number;
        }

        public override bool IsAvaliable
        {
            get { return true; }
        }

        public override void OnShow()
        {
            base.OnShow();
            GEvents.AddListener<UpdateEnergy>(OnChangeEnergy);
            UpdateLabel();
        }

        public override void Dispose()
        {
            GEvents.RemoveListener<UpdateEnergy>(OnChangeEnergy);
            base.Dispose();
        }

        protected override void OnClick()
        {
            // Example: energy 4 with _number 3 gives 7, clamped to 5; energy 1 with _number -3
            // gives -2, clamped to 0.
            int val = PermanentSingleton<EnergyController>.Instance.Energy + _number;
            if (val < 0)
                val = 0;

            if (val > 5)
                val = 5;

            PermanentSingleton<EnergyController>.Instance.Energy = val;
            UpdateLabel();
        }


        void OnChangeEnergy(UpdateEnergy e)
        {
            UpdateLabel();
        }

        void UpdateLabel()
        {
            // Example: caption "Energy", energy 3 and step -1 give "Energy (3) -1". This writes to
            // _view, so Init must have bound a button view first.
            Label = string.Format("{0} ({1}) {2}", _label, PermanentSingleton<EnergyController>.Instance.Energy, _number);
            _view.SetLabel(Label);
        }
    }
}
