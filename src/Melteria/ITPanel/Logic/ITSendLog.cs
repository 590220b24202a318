/*
 * A debug button that asks the logger controller's server log uploader to send its log right away;
 * when no uploader is set, the click does nothing.
 */
using BubbleBirds5.Logger;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITSendLog : ITButton
    {
        public ITSendLog(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return true; }
        }

        protected override void OnClick()
        {
            if (PermanentSingleton<LoggerController>.Instance.ServerLogUploader != null)
            {
                PermanentSingleton<LoggerController>.Instance.ServerLogUploader.ForceSendLog();
            }
        }
    }
}
