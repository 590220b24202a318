/*
 * Debug readout of the bonus location's time until energy restores, passed to the base as a
 * function that formats it as hours:minutes:seconds, for example 01:05:09. Only the Hours
 * component is used, so whole days are not shown.
 */
using System;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITBonusEnergyTimer : ITValueTracking
    {
        public ITBonusEnergyTimer(string label) : 
            base(label, () =>
            {
                TimeSpan t = PermanentSingleton<BonusLocationController>.Instance.Energy.TimeToRestoring;
                string str = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
                return str;
            })
        {
        }   
    }
}
