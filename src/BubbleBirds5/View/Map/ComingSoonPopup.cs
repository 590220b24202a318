/*
 * Popup that scales in with a tween when shown and scales out before deactivating itself. Show
 * does nothing while the meta game is active. Hide reverses the tween and, if the object is
 * active, waits 0.2 seconds on a coroutine before the base hide and deactivation, so the reverse
 * tween gets that time to play.
 */
using System.Collections;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;
using UnityEngine;
using BubbleBirds5.MetaGame.Controller;

namespace BubbleBirds5.View.Map
{
	public class ComingSoonPopup : PopupBase
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private TweenScale _tweeScale;

		public void Start()
		{
			if (this._closeButton != null)
			{
				this._closeButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnContinueButtonClick)));
			}
		}

		public override void Show()
		{
			if (PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive)
			{
				return;
			}
			base.Show();
			NGUITools.SetActive(base.gameObject, true);
			this._tweeScale.PlayForward();
		}

		public override void Hide()
		{
			this._tweeScale.PlayReverse();
			// A coroutine cannot start on an inactive object, so an already hidden popup only
			// reverses its tween.
			if (base.gameObject.activeSelf)
			{
				base.StartCoroutine(this.HideAfterDelay(0.2f));
			}
		}

		public IEnumerator HideAfterDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			base.Hide();
			NGUITools.SetActive(base.gameObject, false);
			yield break;
		}

		private void OnContinueButtonClick()
		{
			this.Hide();
		}

		private void OnDestroy()
		{
		}
	}
}
