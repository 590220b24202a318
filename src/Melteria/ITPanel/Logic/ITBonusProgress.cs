/*
 * Debug readout of bonus location total progress, passed to the base as a function that formats it
 * as current/max with at least two digits each, for example 07/20.
 */
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITBonusProgress : ITValueTracking
    {
        public ITBonusProgress(string label) : 
            base(label, () =>
            {
                var progress = PermanentSingleton<BubbleBirds5.BonusLocation.Logic.BonusLocationController>.Instance.Progress.TotalProgress;
                string str = string.Format("{0:00}/{1:00}", progress.CurrentValue, progress.MaxValue);
                return str;
            })
        {
        }   
    }
}
