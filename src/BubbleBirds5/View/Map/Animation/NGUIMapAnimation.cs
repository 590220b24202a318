/*
 * Map animation over NGUI tweeners. Play rewinds each tweener and plays it forward, and Stop
 * rewinds them. Stopped is raised when the designated last tweener reports that it has finished.
 */
using System;
using UnityEngine;

namespace BubbleBirds5.View.Map.Animation
{
	public class NGUIMapAnimation : MapAnimation
	{
		[SerializeField]
		private UITweener[] _tweeners;

		[SerializeField]
		private UITweener _lastTweener;

		public override event Action<MapAnimation> Stopped;

		private void Awake()
		{
			// Only this tweener's finish raises Stopped. Other tweeners in the array may still be
			// running at that moment.
			this._lastTweener.onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.AnimationFinished)));
		}

		public override void Play()
		{
			for (int i = 0; i < this._tweeners.Length; i++)
			{
				this._tweeners[i].ResetToBeginning();
				this._tweeners[i].PlayForward();
			}
			base.Play();
		}

		private void AnimationFinished()
		{
			if (this.Stopped != null)
			{
				this.Stopped(this);
			}
		}

		public override void Stop()
		{
			for (int i = 0; i < this._tweeners.Length; i++)
			{
				this._tweeners[i].ResetToBeginning();
			}
			base.Stop();
		}
	}
}
