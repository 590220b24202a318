/*
 * Animator for common elements: it runs ElementAnimator's start logic, including the score popup
 * for match-type animations, and then reports completion immediately.
 */
using UnityEngine;

namespace BubbleBirds5
{
	namespace Game
	{
		public class DefaultAnimator : ElementAnimator
		{
			public override AnimSourceType SourceTypeAnim { get { return AnimSourceType.common; } }

			#region Properties
			public AnimSubTypeDefault AnimationType 
			{ 
				get { return (AnimSubTypeDefault) CurrentAnimation; } }
			#endregion

			#region AnimBehaviour//
			public override void StartAnimation(int animationType, object data)
			{
				base.StartAnimation(animationType, data);
				CompleteAnimation();
			}

			public override void StopAnimation()
			{
				base.StopAnimation();
			}

			#endregion
		}
	}
}
