/*
 * Base animator for board elements. On match, fast destroy or final animation, it spawns a score
 * popup through GameElementEffects at the element's position. The score comes from the
 * ElementAnimParams passed in, or from the ScoreManager match multiplier when the params are
 * missing or their Score is negative. The text color comes from the ScoreManager's score
 * utilities.
 */
using System.Collections;
using UnityEngine;

namespace BubbleBirds5
{
	namespace Game
	{
		using CalveVel.Helpers.Singleton;
		using Logger;

		public class ElementAnimator : AnimatorBase
		{
			public class ElementAnimParams
			{
				/// <summary>
				/// -1 marks the score as unset, so StartAnimation fills it from the ScoreManager.
				/// </summary>
				public int Score = -1;

			}

			private ElementAnimParams _curParam = new ElementAnimParams();

			public override AnimSourceType SourceTypeAnim { get { return AnimSourceType.common; } }

			protected Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

			#region Properties
			private void Awake()
			{
				_logger = PermanentSingleton<LoggerController>.Instance.Logger;
			}

			#endregion

			#region AnimBehaviour//
			protected virtual AnimSubTypeDefault ConvertAnimType(int typeAnim)
			{
				return ConvertType<AnimSubTypeDefault>(typeAnim);
			}

			public override void StartAnimation(int animationType, object data)
			{
				base.StartAnimation(animationType, data);
				if (data != null)
				{
					// With null data the previous _curParam stays in use, including a Score filled
					// in by an earlier call.
					_curParam = data as ElementAnimParams;
				}

				if (_curParam == null || _curParam.Score < 0)
				{
					if (_curParam == null)
					{
						_curParam = new ElementAnimParams();
					}

					_curParam.Score = Singleton<ScoreManager>.Instance.GetMatchMultiplier();
				}

				var curAnimType = ConvertAnimType(animationType);

				switch (curAnimType)
				{
					case AnimSubTypeDefault.match:
					case AnimSubTypeDefault.fastDestroy:
					case AnimSubTypeDefault.finalAnimation:
						PlayBlowupAnimationWithText(_curParam.Score, Singleton<ScoreManager>.Instance.ScoreUtils.GetMatchScoreColor(_curParam.Score));
						break;
						
				}
			}

			
			#endregion

			private void PlayBlowupAnimationWithText(int score, Color textColor)
			{
				// score and textColor are the keys that ScoreEffect.ApplyParams reads.
				var paramss = new Hashtable();
				paramss.Add("score", score);
				paramss.Add("textColor", textColor);

				Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.ScoreAnimation, transform.position, null, paramss);
			}
		}

	}
}
