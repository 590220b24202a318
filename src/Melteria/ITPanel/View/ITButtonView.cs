/*
 * Labelled button view. SetParams clears earlier click handlers before adding the given action, so
 * a reused view fires only the latest one.
 */
using System;
using UnityEngine;

namespace Melteria.ITPanel.View
{
	public class ITButtonView :IITView
	{
		[SerializeField]
		private UIButton _btn;

		[SerializeField]
		private UILabel _label;

		private Action _onClick;

		public void SetLabel(string label)
		{
			_label.text = label;
		}

		public void SetParams(Action onClick)
		{
			_btn.onClick.Clear();
			_btn.onClick.Add (new EventDelegate(()=>{ onClick();}));
		}
			
	}
}
