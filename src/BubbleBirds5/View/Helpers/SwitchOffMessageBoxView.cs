/*
 * Message box with a never-show-again toggle. BeforeShow switches the toggle back on for every
 * showing. On Yes or Ok, AfterHide adds 100 to the message's counter when the toggle is on and 1
 * when it is off. Because MessageBox suppresses at 4, that stops the message at once, or after
 * four confirmations starting from zero.
 */
using UnityEngine;

namespace BubbleBirds5.View.Helpers
{
    public class SwitchOffMessageBoxView : MessageBoxView
    {
        [SerializeField]
        private UIToggle tglWatch;

        public override void BeforeShow()
        {
            tglWatch.value = true;
            base.BeforeShow();
        }

        public override void AfterHide()
        {
            SaveStateSwithedMessage();
            base.AfterHide();
        }
            
        private void SaveStateSwithedMessage()
        {
            if (!string.IsNullOrEmpty(Param.idShowMsg))
            {
                // Cancel and No leave the counter unchanged, so the message keeps appearing.
                if (_result == MessageBox.DialogResult.Yes || _result == MessageBox.DialogResult.Ok)
                {
                    if (tglWatch.value)
                    {
                        MessageBox.AddCounterShowMsg(Param.idShowMsg, 100);
                    }
                    else
                    {
                        MessageBox.AddCounterShowMsg(Param.idShowMsg, 1);
                    }
                }
            }
        }
    }
}
