/*
 * An info item that shows a caption and a value from a supplied function as "caption : value". It
 * refreshes once on OnShow and again on every UpdateServerTime global event. The listener is added
 * in OnShow and removed in Dispose.
 */
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using System;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITValueTracking : ITInfo
    {
        private Func<object> _getValue;
        private string       _label;

        public ITValueTracking(string label, Func<object> getValue)
        {
            _label    = label;
            _getValue = getValue;
        }

        public override void OnShow()
        {
            GEvents.AddListener<UpdateServerTime>(OnUpdate);
            UpdateLabel();
        }

        public override void Dispose()
        {
            GEvents.RemoveListener<UpdateServerTime>(OnUpdate);
            base.Dispose();
        }

        private void OnUpdate(UpdateServerTime e)
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // A null getter leaves the label untouched, even when events arrive.
            if (_getValue != null)
            {
                Label = string.Format("{0} : {1}", _label, _getValue());
                _view.SetLabel(Label);
            }
        }
    }
}
