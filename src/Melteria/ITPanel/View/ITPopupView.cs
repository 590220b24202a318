/*
 * View side of a popup item. It sets the title and value labels and wires the dropdown's item list
 * and change event.
 */
using System;
using System.Collections.Generic;

namespace Melteria.ITPanel.View
{
    public class ITPopupView : IITView
    {
        [UnityEngine.SerializeField] private UIPopupList _popup;
        [UnityEngine.SerializeField] private UILabel _valueLabel;
        [UnityEngine.SerializeField] private UILabel _titleLabel;

        public void SetTitleLabel(string label)
        {
            _titleLabel.text = label;
        }

        public void SetValueLabel(string label)
        {
            _valueLabel.text = label;
        }

        public void SetParams(Action<string> onChange, List<string> items)
        {
            _popup.items.Clear();
            _popup.items = items;

            // Old handlers are cleared first, so repeated SetParams calls leave exactly one
            // handler.
            _popup.onChange.Clear();
            _popup.onChange.Add(new EventDelegate(() =>
            {
                // An empty selection neither updates the label nor calls back.
                if (_popup.value != string.Empty)
                {
                    _valueLabel.text = _popup.value;
                    onChange?.Invoke(_popup.value);
                }
            }));
        }
    }
}
