/*
 * Map animation wrapping the legacy Unity Animation component on the same object. Update raises
 * Stopped on every frame in which IsPlaying is set but the component is no longer playing. A
 * listener that calls Stop clears IsPlaying and ends these reports, as MapAnimatedObject does.
 * Play(startTime) seeks before playing, and GetAnimationTime reads the current time, which
 * together let a caller save a position and resume from it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BubbleBirds5.View.Map.Animation
{
	[RequireComponent(typeof(UnityEngine.Animation))]
	public class UnityMapAnimation : MapAnimation
	{
		public override event Action<MapAnimation> Stopped;

		public override void Play()
		{
			base.GetComponent<UnityEngine.Animation>().Play();
			base.Play();
		}

		public void Play(float startTime)
		{
			IEnumerator enumerator = base.GetComponent<UnityEngine.Animation>().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					AnimationState animationState = (AnimationState)enumerator.Current;
					// The time is set on every animation state, not just the default clip.
					animationState.time = startTime;
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			base.GetComponent<UnityEngine.Animation>().Play();
			base.Play();
		}

		private void Update()
		{
			if (this.IsPlaying && !base.GetComponent<UnityEngine.Animation>().isPlaying && this.Stopped != null)
			{
				this.Stopped(this);
			}
		}

		public override void Stop()
		{
			base.GetComponent<UnityEngine.Animation>().Stop();
			base.Stop();
		}

		public float GetAnimationTime()
		{
			IEnumerator enumerator = base.GetComponent<UnityEngine.Animation>().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					AnimationState animationState = (AnimationState)enumerator.Current;
					// Returns the first state's time. With no states the loop never runs and 0 is
					// returned.
					return animationState.time;
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			return 0f;
		}

		private void OnDestroy()
		{
			this.Stop();
		}
	}
}
