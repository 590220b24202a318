/*
 * A base class for consent popups. Init stores the view data and the callback, then calls the
 * subclass hook; Show activates the object, then calls its own hook. Agreeing passes true to the
 * callback, raises AcceptPressed, and then hides the popup.
 */
using System;
using UnityEngine;

namespace Melteria.Gdpr
{
	public abstract class GDPRPopupControllerBase : MonoBehaviour
	{
		public event EventHandler AcceptPressed;
		public event EventHandler LearnMorePressed;

		protected const string POLICY_URL = "http://publisher.example/policy";

		protected ConsentReceivedCallback _callback;
		protected IGdprViewData _viewData;

		public void Init(IGdprViewData viewData, ConsentReceivedCallback consentNeededCallback)
		{
			_viewData = viewData;
			_callback = consentNeededCallback;

			InitImpl();
		}
		public void Show()
		{
			gameObject.SetActive(true);
			ShowImpl();
		}


		protected void OnAgreeButtonClick()
		{
			// The callback is invoked without a null check, so Init must run before the agree
			// button can be clicked.
			_callback(true);

			AcceptPressed?.Invoke(this, EventArgs.Empty);

			Hide();
		}
		protected void OnLearnMoreClick()
		{
			LearnMorePressed?.Invoke(this, EventArgs.Empty);

			Application.OpenURL(POLICY_URL);
		}

		protected virtual void InitImpl() { }
		protected virtual void ShowImpl() { }
		protected virtual void Hide()
		{
			// Hide destroys the popup object at once, so the popup cannot be shown again after the
			// user agrees.
			DestroyImmediate(gameObject);
		}
	}
}
