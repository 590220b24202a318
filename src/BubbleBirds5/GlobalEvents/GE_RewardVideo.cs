/*
 * Global reward-video events: a change in the controller's ad state, a state check request with no
 * data, and a shown or hidden flag.
 */
using BubbleBirds5.RewardVideo.Controller;

namespace BubbleBirds5.GlobalEvents 
{
	public class GE_RewardVideo
	{
		public sealed class ChangeRewardVideoState : GlobalEvent
		{
			public RewardVideoController.AdState state;
		}

		public sealed class CheckState : GlobalEvent
		{
			
		}

		public sealed class RewardVideoStateChange : GlobalEvent
		{
			public bool IsShowed;
		}
	} 
}
