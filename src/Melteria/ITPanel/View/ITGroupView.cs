/*
 * Button view for a nested group: SetParams sets the label and replaces earlier click handlers
 * with the given action.
 */
using System;
using UnityEngine;

namespace Melteria.ITPanel.View
{
	public class ITGroupView :IITView
	{
		[SerializeField]
		private UIButton _btn;

		[SerializeField]
		private UILabel _label;

		private Action _onClick;

		public void SetParams(Action onClick, string label)
		{
			_btn.onClick.Clear();
			_btn.onClick.Add (new EventDelegate(()=>{ onClick();}));
			_label.text = label;
		}
	}
}
