/*
 * Forwards an endHit event to onCustomEvent subscribers, such as BossAnimator, whenever its
 * EndAnimHit method is invoked.
 */
using System;
using UnityEngine;

namespace BubbleBirds5.Game
{
	public class BossAnimatorEventListner : MonoBehaviour
	{
		public event Action<BossAnimator.BossEventAnimator> onCustomEvent;

		private void ReportCustomEvent(BossAnimator.BossEventAnimator typeEvent) 
		{
			if (onCustomEvent != null)
				onCustomEvent(typeEvent);
		}






		private void EndAnimHit()
		{
			ReportCustomEvent(BossAnimator.BossEventAnimator.endHit);
		} 
	}
}
