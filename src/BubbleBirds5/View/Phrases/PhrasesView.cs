/*
 * Singleton that flashes a phrase image. The sprite is chosen by the lowercased phrase, scaled up
 * from zero and then faded out, and every listed particle system plays. _isAnimated is set when a
 * phrase starts and cleared when the fade finishes. Show ignores calls while it is set, but
 * SetPhrase and PlayVictoryAnimation don't check it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Phrases
{
	public class PhrasesView : Singleton<PhrasesView> {
		#region "Variables"

		[SerializeField]
		UISprite _sprite;

		[SerializeField]
		TweenScale _tweenScale;

		[SerializeField]
		TweenAlpha _tweenAlpha;

		/// <summary>
		/// True from SetPhrase until the alpha tween finishes.
		/// </summary>
		private bool _isAnimated = false;

		private bool _playVictoryAnimation = false;

		[SerializeField]
		private List<ParticleSystem> _particleMatch = new List<ParticleSystem>();

		string _currentPhrase = string.Empty;
		#endregion

		#region "MonoBehaviour"

		private void Awake() {
			_tweenScale.onFinished.Add(new EventDelegate(TweenScaleFinished));
			_tweenAlpha.onFinished.Add(new EventDelegate(TweenAlphaOnFinished));


			NGUITools.SetActive(_sprite.gameObject, false);
		}

		#endregion

		#region "Public methods"

		/// <summary>
		/// Play animation for specific phrase
		/// صدا زدن انیمیشنن برای جمله خاص
		/// </summary>
		/// <param name="phrase">جمله</param>
		public void Show(string phrase)
		{
			// "victory" is left to PlayVictoryAnimation, so Show ignores it.
			if (!_isAnimated && phrase != "victory") {
				if (!_sprite.gameObject.activeInHierarchy) {
					NGUITools.SetActive(_sprite.gameObject, true);
				}
				SetPhrase(phrase);
			}
		}

		/// <summary>
		/// تنظیم جمله نمایشی
		/// </summary>
		/// <param name="phrase"></param>
		public void SetPhrase(string phrase) {
			_currentPhrase = phrase;
			_isAnimated = true;
			// The sprite name is the phrase lowercased, so "Great" selects "great";
			// MakePixelPerfect sizes it to the sprite before the scale is zeroed.
			_sprite.spriteName = phrase.ToLower();
			_sprite.MakePixelPerfect();
			_sprite.cachedTransform.localScale = Vector3.zero;

			// Both tweens restart, but only the scale tween plays now; the fade starts from
			// TweenScaleFinished.
			_tweenScale.ResetToBeginning();
			_tweenAlpha.ResetToBeginning();

			_tweenScale.PlayForward();

			PlayFX();
		}

		/// <summary>
		/// نمایش انیمیشن مربوط به برد
		/// </summary>
		public void PlayVictoryAnimation()
		{
			if (!_sprite.gameObject.activeInHierarchy) {
				NGUITools.SetActive(_sprite.gameObject, true);
			}
			SetPhrase("victory");
			_playVictoryAnimation = false;
		}
		#endregion

		#region "Child methods"

		private void TweenScaleFinished()
		{
			// Victory stays at full size for half a second before fading; other phrases fade at
			// once.
			if (_currentPhrase == "victory") {
				StartCoroutine(PlayFadeOutAnimation(0.5f));
			} else {
				StartCoroutine(PlayFadeOutAnimation(0f));
			}			
		}

		private IEnumerator PlayFadeOutAnimation(float delay)
		{
			yield return new WaitForSeconds(delay);
			_tweenAlpha.ResetToBeginning();
			_tweenAlpha.PlayForward();			
		}

		private void TweenAlphaOnFinished()
		{
			_isAnimated = false;

			if (_playVictoryAnimation) {
				PlayVictoryAnimation();
			}
		}
		private void PlayFX()
		{
			for (int i = 0; i < _particleMatch.Count;i++) {
				_particleMatch[i].Play(true);
			}
		}
		#endregion
	}
}
