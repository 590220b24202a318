/*
 * Debug button that calls the extra-birds controller's TestDay. It is offered only while that
 * controller exists.
 */
using BubbleBirds5.Controller.Game;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic

{
	public class ITChangeTimeExtraBirds : ITButton
	{
		public ITChangeTimeExtraBirds(string label)
		{
			this.Label = label;
		}
		
		public override bool IsAvaliable
		{
			get
			{
				return Singleton<ExtraBirdsController>.Exist;
			}
		}
		
		protected override void OnClick()
		{
			Singleton<ExtraBirdsController>.Instance.TestDay();
		}
	}
}
