/*
 * Maps boss animation requests onto Animator triggers and decides when each one counts as
 * complete. Idle, show and color change complete at once, and the color change also reports
 * updateColor. Death and bird generation complete after fixed Invoke delays of 1.1 and 0.30
 * seconds. A hit completes only when the BossAnimatorEventListner raises endHit while hit is still
 * the current animation. Drop and fastDestroy match no case and only run the base start.
 */
using UnityEngine;
using Spine.Unity;

namespace BubbleBirds5.Game
{
	public class BossAnimator : AnimatorBase
	{
		#region Const
		[SerializeField] private Animator Anim;
		#endregion

		public enum StateBossAnim
		{
			idle,
			show,
			hit,
			changeColor,
			death,
			generateBird,
			drop,
			fastDestroy,
		}

		public enum BossEventAnimator
		{
			endHit,
		}

		public enum OutEventAnimBoss
		{
			updateColor,
		}
		#region Props
		public override AnimSourceType SourceTypeAnim 
		{
			get { return AnimSourceType.boss; }
		}

		#endregion
		#region Fields

		private string _keyIdle = "Idle";
		private string _keyGenerateBirds = "GenerateBirds";
		private string _keyShow = "Show";
		private string _keyHit = "Hit";
		/// <summary>
		/// Animator bool kept true while a hit plays; EndAnimHit clears it.
		/// </summary>
		private string _keyIsHitPlaying = "IsHitPlaying";
		private string _keyChangeColor = "ChangeColor";
		private string _keyDeath = "Death";

		[SerializeField] private BossAnimatorEventListner _eventListner;
		#endregion

		#region AnimBehaviour
		public BossAnimator.StateBossAnim ConvertAnimType(int typeAnim)
		{
			return ConvertType<BossAnimator.StateBossAnim>(typeAnim);
		}

		private void OnEnable()
		{
			// Subscribed on enable and removed on disable, so a disabled boss ignores listener
			// events.
			_eventListner.onCustomEvent += OnEventAnimator;
		}

		private void OnDisable()
		{
			_eventListner.onCustomEvent -= OnEventAnimator;
		}



		public override void OnInitAnimator(object data = null)
		{
		}

		public override void StartAnimation(int animationType, object data)
		{

			base.StartAnimation(animationType, data);

			switch (ConvertAnimType(animationType))
			{
				case StateBossAnim.changeColor:
					UpdateColorBoss();
					break;
				case StateBossAnim.death:
					Anim.SetTrigger(_keyDeath);
					// Cancelling first keeps a single pending completion, so a repeated request
					// restarts the timer.
					CancelInvoke("EndAnimDeath");
					Invoke("EndAnimDeath", 1.1f);
					break;
				case StateBossAnim.generateBird:
					Anim.SetTrigger(_keyGenerateBirds);
					CancelInvoke("EndGenerateBird");
					Invoke("EndGenerateBird", 0.30f);
					break;
				case StateBossAnim.hit:
					Anim.SetTrigger(_keyHit);
					Anim.SetBool(_keyIsHitPlaying, true);
					break;
				case StateBossAnim.idle:
					Anim.SetTrigger(_keyIdle);
					CompleteAnimation();
					break;
				case StateBossAnim.show:
					Anim.SetTrigger(_keyShow);
					CompleteAnimation();
					break;
			}
		}

		public override void StopAnimation()
		{
			base.StopAnimation();
		}

		protected override void CompleteAnimation()
		{
			base.CompleteAnimation();
		}
		#endregion

		private void OnEventAnimator(BossEventAnimator typeEvent)
		{
			switch (typeEvent)
			{
				case BossEventAnimator.endHit:
					// Ignores an endHit that arrives after another animation has replaced the hit.
					if (CurrentAnimation == (int)StateBossAnim.hit)
					{
						EndAnimHit();
					}
					break;
			}
		}

		private void UpdateColorBoss()
		{
			Anim.SetTrigger(_keyChangeColor);
			ReportCustomEvent((int)OutEventAnimBoss.updateColor);
			CompleteAnimation();
		}

		private void EndAnimDeath()
		{
			CompleteAnimation();
		}

		private void EndAnimHit()
		{
			Anim.SetBool(_keyIsHitPlaying, false);
			CompleteAnimation();
		}

		private void EndGenerateBird()
		{
			CompleteAnimation();
		}
	}
}
