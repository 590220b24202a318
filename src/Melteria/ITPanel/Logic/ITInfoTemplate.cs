/*
 * An info item that shows a caption and a value read from a supplied function, formatted as
 * "caption : value". The value is read once each time OnShow runs.
 */
using System;
using UnityEngine;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITInfoTemplate : ITInfo
    {
        private Func<object> _getValue;
        private string       _label;

        public ITInfoTemplate(string label, Func<object> getValue)
        {
            _label    = label;
            _getValue = getValue;
        }

        public override void OnShow()
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // A null getter leaves the label untouched.
            if (_getValue != null)
            {
                Label = string.Format("{0} : {1}", _label, _getValue());
                _view.SetLabel(Label);
            }
        }
    }
}
