/*
 * Drives a zombie bird's Spine animation and its action counter label. StartAnimation maps the int
 * type to AnimTypeZombie and either plays the Eat, ChangeAction or StateCalm clip or hides the
 * object and spawns the blow-up effect; in every case it completes at once. The counter text is
 * set from ParamAnim at init. It is refreshed from the last stored ParamAnim when the Spine
 * update-count event fires, and the eat event starts the eat particles.
 */
using System.Collections;
using UnityEngine;

using Spine;
using Spine.Unity;
using DG.Tweening;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
	public class BirdZombieAnimator : ElementAnimator
	{
		public override AnimSourceType SourceTypeAnim { get { return AnimSourceType.zombie; } }

		[SerializeField] private AnimationType _typeBlowUpFX;
		[SpineEvent] [SerializeField] private string _eventUpdateCount;
		[SpineEvent] [SerializeField] private string _eventStartEat;
		[SerializeField] private SkeletonAnimation _anim;
		[SerializeField] private tk2dTextMesh _actionCounterText;
		[SerializeField] private ParticleSystem _fxEat;

		private ParamAnim _curParam = new ParamAnim();
		/// <summary>
		/// Write-only; shows the number as the label's text.
		/// </summary>
		private int CountAction { set { _actionCounterText.text = value.ToString(); } }


		public enum AnimTypeZombie
		{
			eat,
			calm,
			changeAction,
			blowUp,
			drop,
			fastDestroy
		}

		public class ParamAnim : ElementAnimParams
		{
			public int CountAction;
		}

		#region AnimBehaviour

		private AnimTypeZombie ConvertAnimType(int typeAnim)
		{
			return ConvertType<AnimTypeZombie>(typeAnim);
		}

		public override void OnInitAnimator(object data = null)
		{
			base.OnInitAnimator(data);
			var curData = data as ParamAnim;
			if (curData != null)
			{
				CountAction = curData.CountAction;
			}
		}

		public override void StartAnimation(int animationType, object data)
		{
			// The base call runs ElementAnimator's score logic with the same data, which a
			// ParamAnim satisfies because it derives from ElementAnimParams.
			base.StartAnimation(animationType, data);
			if (data != null)
			{
				// The label is not updated here; it changes only when the Spine count event fires
				// and reads this stored value.
				_curParam = data as ParamAnim;
			}
			switch (ConvertAnimType(animationType))
			{
				case AnimTypeZombie.changeAction:
					AnimationChangeCountAction(); 
					CompleteAnimation();
					break;
				case AnimTypeZombie.calm:
					AnimationChangeStateToCalm();
					CompleteAnimation();
					break;
				case AnimTypeZombie.eat:
					AnimationEatBird();
					CompleteAnimation();
					break;
				case AnimTypeZombie.blowUp:
				case AnimTypeZombie.drop:
				case AnimTypeZombie.fastDestroy:
					AnimationDestroy();
					CompleteAnimation();
					break;
				default:
					CompleteAnimation();
					break;
			}
		}

		#endregion

		#region WorksSpine
		private void Start()
		{
			// Subscribed in Start, so Spine events raised before the first frame are not handled.
			_anim.AnimationState.Event += HandleEvent;
		}

		private void HandleEvent(TrackEntry trackEntry, Spine.Event e)
		{
			if (e.Data.Name == _eventUpdateCount)
			{
				UpdateLabelAction();
			}
			if (e.Data.Name == _eventStartEat)
			{
				_fxEat.gameObject.SetActive(true);
				_fxEat.Play(true);
			}

		}
		#endregion

		private void UpdateLabelAction()
		{
			CountAction = _curParam.CountAction;
		}

		

		private void AnimationChangeCountAction()
		{
			_anim.PlayAnim("ChangeAction");
		}


		private void AnimationEatBird()
		{
			_anim.PlayAnim("Eat");
		}


		private void AnimationChangeStateToCalm()
		{
			Color curColor = _actionCounterText.color;
			curColor.a = 0f;

			// Fades only the counter text's alpha to zero over one second while the calm clip
			// plays.
			DOTween.To(() => _actionCounterText.color, x => _actionCounterText.color = x, curColor, 1f);

			_anim.PlayAnim("StateCalm");
		}

		private void AnimationDestroy()
		{
			// The object is hidden first; its transform position stays readable and is used to
			// place the effect.
			gameObject.SetActive(false);
			var paramEffect = new Hashtable();

			Singleton<GameElementEffects>.Instance.PlayEffect(_typeBlowUpFX, transform.position, null, paramEffect);
		}
	}
}
