/*
 * View for read-only entries that only shows a text label.
 */
using UnityEngine;

namespace Melteria.ITPanel.View
{
	public class ITInfoView : IITView
	{
		[SerializeField]
		private UILabel _label;

		public void SetLabel(string label)
		{
			_label.text = label;
		}
	}
}
