/*
 * A debug toggle for the FPS display: its initial state comes from the build settings' showFPS
 * flag, and each change is reported as an ActiveFPS global event.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Debug;

namespace Melteria.ITPanel.Logic
{
    public class ITHUDFPS : ITCheckbox
    {
        public ITHUDFPS(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return true; }
        }

        protected override bool InitValue
        {
            get{ return HUDFPS; }
        }
        
        private bool HUDFPS
        {
			get{ return BuildDataSettings.Get.showFPS; }
            set
            {
                // The setter never writes showFPS itself. It only reports the event, and only when
                // the new value differs from what showFPS holds at that moment.
                if (value != HUDFPS)
                {
                    ActiveFPS e = new ActiveFPS();
                    e.IsActive = value;
                    e.sender = this;
                    GEvents.Report(e);
                }
            }
        }
        
        protected override void OnChangeValue(bool val)
        {
            HUDFPS = val;
        }
    }
}
