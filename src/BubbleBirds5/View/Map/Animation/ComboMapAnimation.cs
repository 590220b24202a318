/*
 * Composite map animation that plays and stops a list of child animations together. It raises its
 * own Stopped only when the designated last animation stops. The last animation is subscribed in
 * Awake, so it must be assigned by then. This class does not play it unless it is also in the
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Map.Animation
{
	public class ComboMapAnimation : MapAnimation
	{
		[SerializeField]
		private List<MapAnimation> _mapAnimations;

		[SerializeField]
		private MapAnimation _lastAnimation;

		public override event Action<MapAnimation> Stopped;

		private void Awake()
		{
			this._lastAnimation.Stopped += new Action<MapAnimation>(this.LastAnimationOnStopped);
		}

		private void LastAnimationOnStopped(MapAnimation mapAnimation)
		{
			if (this.Stopped != null)
			{
				this.Stopped(this);
			}
		}

		public override void Play()
		{
			for (int i = 0; i < this._mapAnimations.Count; i++)
			{
				this._mapAnimations[i].Play();
			}
			base.Play();
		}

		public override void Stop()
		{
			for (int i = 0; i < this._mapAnimations.Count; i++)
			{
				this._mapAnimations[i].Stop();
			}
			base.Stop();
		}
	}
}
