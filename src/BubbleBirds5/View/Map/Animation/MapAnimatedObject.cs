/*
 * Drives a MapAnimation on a timer. After Play, Update waits the start delay and triggers the
 * animation, then retriggers it each time the delay plus a freshly rolled extra has passed since
 * the previous run stopped. Clicking the object also triggers the animation at once, through an
 * NGUI click listener. While a run is in progress the timer is frozen: Animate sets the animated
 * flag, and the animation's Stopped event clears it.
 */
using System;
using UnityEngine;

namespace BubbleBirds5.View.Map.Animation
{
	public class MapAnimatedObject : MonoBehaviour
	{
		[SerializeField]
		private float _startDelay;

		[SerializeField]
		private float _delay = 5f;

		[SerializeField]
		private float _maxAdditionalRandomDelay;

		[SerializeField]
		private bool _playOnAwake;

		[SerializeField]
		private MapAnimation _mapAnimation;

		/// <summary>
		/// Re-rolled in Animate between 0 and the maximum, so the gap changes from cycle to cycle.
		/// </summary>
		private float _additionalRandomDelay;

		/// <summary>
		/// -1 means no saved time. Update resumes from a positive saved time on a
		/// UnityMapAnimation.
		/// </summary>
		private float _pausedTime = -1f;

		private bool _isPlaying;

		private bool _isAnimated;

		private bool _startDelayed;

		private float _t;

		public bool IsPlaying
		{
			get
			{
				return this._isPlaying;
			}
		}

		private void Awake()
		{
			this._mapAnimation.Stopped += new Action<MapAnimation>(this.MapAnimationOnStopped);
			UIEventListener.Get(base.gameObject).onClick = new UIEventListener.VoidDelegate(this.ItemOnClick);
			if (this._playOnAwake)
			{
				this.Play();
			}
		}

		private void ResetAnimation()
		{
			try
			{
				// The cast fails for other MapAnimation types. The exception is swallowed and the
				// paused time stays unchanged.
				this._pausedTime = ((UnityMapAnimation)this._mapAnimation).GetAnimationTime();
			}
			catch (Exception)
			{
			}
		}

		private void MapAnimationOnStopped(MapAnimation mapAnimation)
		{
			this.StopAnimate();
		}

		private void ItemOnClick(GameObject go)
		{
			this.Animate();
		}

		public void Play()
		{
			if (!this._isPlaying)
			{
				this._isPlaying = true;
				this._startDelayed = false;
			}
		}

		private void Animate()
		{
			// Animate marks the start delay as done, so a click made before the start delay also
			// skips that delay afterwards.
			this._t = 0f;
			this._startDelayed = true;
			this._isAnimated = true;
			this._additionalRandomDelay = UnityEngine.Random.Range(0f, this._maxAdditionalRandomDelay);
			this._mapAnimation.Play();
		}

		private void StopAnimate()
		{
			this._isAnimated = false;
			this._mapAnimation.Stop();
		}

		public void Stop()
		{
			this._isPlaying = false;
			this._startDelayed = false;
			this.StopAnimate();
		}

		private void Update()
		{
			// The timer advances only while playing and while no run is in progress.
			if (this.IsPlaying && !this._isAnimated)
			{
				this._t += Time.deltaTime;
				if (!this._startDelayed && this._t > this._startDelay)
				{
					this._startDelayed = true;
					this.Animate();
					this._t = 0f;
				}
				else if (this._startDelayed && this._t > this._delay + this._additionalRandomDelay)
				{
					this.Animate();
					this._t = 0f;
				}
				else if (this._pausedTime > 0f)
				{
					((UnityMapAnimation)this._mapAnimation).Play(this._pausedTime);
					// Set to 0 rather than -1. Either value fails the > 0 check, so the saved time
					// is resumed only once.
					this._pausedTime = 0f;
				}
			}
		}

		private void OnDestroy()
		{
			// Stop also stops the animation before this object unsubscribes from its Stopped
			// event.
			this.Stop();
			this._mapAnimation.Stopped -= new Action<MapAnimation>(this.MapAnimationOnStopped);
		}
	}
}
