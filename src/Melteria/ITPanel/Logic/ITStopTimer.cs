/*
 * A debug button that removes one timer by id; it stays available only while the timers controller
 * can look that timer up.
 */
using BubbleBirds5.TimerItems.Logic;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITStopTimer : ITButton
    {
         public ITStopTimer(string label, string idTimer)
        {
            Label = label;
            _idTimer = idTimer;
            
        }

        string _idTimer = string.Empty;

        public override bool IsAvaliable
        {
            get { return Timer != null; }
        }

        TimerItem Timer
        {
            get{ return PermanentSingleton<TimerItemsController>.Instance.GetTimerItem(_idTimer); }
        }
        
        protected override void OnClick()
        {
            
            PermanentSingleton<TimerItemsController>.Instance.RemoveTimerItem(_idTimer);
            // Refreshes the current group through the panel controller after the removal.
            UpdateGroupView();
        }


    }
}
