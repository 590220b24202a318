/*
 * Map animation for a 2D Toolkit sprite animator. Play starts the animator, installs the
 * completion callback and, when _hideStopSprite is set, shows the renderer. On completion the
 * renderer is hidden again under the same setting, and Stopped is raised.
 */
using System;
using UnityEngine;

namespace BubbleBirds5.View.Map.Animation
{
	[RequireComponent(typeof(tk2dBaseSprite))]
	[RequireComponent(typeof(tk2dSpriteAnimator))]
	public class tk2dMapSpriteAnimation : MapAnimation
	{
		[SerializeField]
		private tk2dSpriteAnimator _spriteAnimator;

		[SerializeField]
		private bool _hideStopSprite;

		public override event Action<MapAnimation> Stopped;

		private void Awake()
		{
			// Replaces any serialized reference with the required animator component on this
			// object.
			this._spriteAnimator = base.GetComponent<tk2dSpriteAnimator>();
		}

		public override void Play()
		{
			this._spriteAnimator.Play();
			// Assigned rather than added, so it replaces any other AnimationCompleted handler on
			// this animator.
			this._spriteAnimator.AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.AnimationCompleted);
			if (this._hideStopSprite)
			{
				base.GetComponent<Renderer>().enabled = true;
			}
			base.Play();
		}

		private void AnimationCompleted(tk2dSpriteAnimator tk2DSpriteAnimator, tk2dSpriteAnimationClip tk2DSpriteAnimationClip)
		{
			if (this._hideStopSprite)
			{
				base.GetComponent<Renderer>().enabled = false;
			}
			if (this.Stopped != null)
			{
				this.Stopped(this);
			}
		}

		public override void Stop()
		{
			// Only clears IsPlaying and leaves the animator running. OnDestroy stops the animator
			// explicitly.
			base.Stop();
		}

		private void OnDestroy()
		{
			this._spriteAnimator.Stop();
			this.Stop();
		}
	}
}
