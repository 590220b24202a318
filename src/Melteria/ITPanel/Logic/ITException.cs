/*
 * A debug button that is always available and throws a plain Exception when clicked.
 */
using System;

namespace Melteria.ITPanel.Logic
{
	public class ITException : ITButton
	{
		public ITException(string label)
		{
			Label = label;
		}

		public override bool IsAvaliable => true;

		protected override void OnClick()
		{
			throw new Exception("Test Exception :)");
		}
	}
}
