/*
 * View for a labelled toggle whose Value property reads and writes the NGUI toggle state.
 */
using System;
using UnityEngine;

namespace Melteria.ITPanel.View
{
	public class ITCheckboxView :IITView
	{
		[SerializeField]
		private UIToggle _toggle;

		[SerializeField]
		private UILabel _label;
		public bool Value{
			get
			{
				return _toggle.value;
			}
			set{
				_toggle.value = value;
			}
		}

		public void SetLabel(string label){
			_label.text = label;
		}

		public void SetChangeCallback(Action<bool> onChange)
		{
			// Clearing first keeps only the latest callback, which receives the toggle value as
			// read at change time.
			_toggle.onChange.Clear();
			_toggle.onChange.Add (new EventDelegate (() => {
				onChange (Value);
			}));
		}
	}
}
