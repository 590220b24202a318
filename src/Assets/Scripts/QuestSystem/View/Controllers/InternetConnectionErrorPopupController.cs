/*
 * Controller for the internet connection error popup. InitWindow stores the popup view and
 * subscribes to its close/try-later button, and ShowWindow queues the popup on the shared
 * ShowQueueController under a fixed key. The button handler hides the popup and marks that queue
 * item completed, and DisposeView removes the button subscription set up by InitWindow.
 */
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;
using BubbleBirds5.Queue;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
	public class InternetConnectionErrorPopupController : IInternetConnectionErrorPopupController, IViewDisposable
	{
		private InternetConnectionErrorPopup _internetConnectionErrorPopup;



		/// <summary>
		/// The constructor is private, so instances come only from Create.
		/// </summary>
		private InternetConnectionErrorPopupController()
		{
		}

		public static IInternetConnectionErrorPopupController Create()
		{
			return new InternetConnectionErrorPopupController();
		}



		public void DisposeView()
		{
			UnsubscribeFromInternerConnectionErrorPopupEvents();
		}

		public void InitWindow(InternetConnectionErrorPopup internetConnectionErrorPopup)
		{
			_internetConnectionErrorPopup = internetConnectionErrorPopup;
			SubscribeToInternetConnectionErrorPopupEvents();
		}

		public void ShowWindow()
		{
			// The popup appears only when the queue invokes ShowWindowInner; HideWindow passes the
			// same key to CompletedItem so the queue can move on.
			PermanentSingleton<ShowQueueController>.Instance.RegisterItem(
				"keyInternetConnectionErrorPopup", ShowWindowInner, 4);
		}

        public void HideWindow()
		{
			// The queue item is completed before the popup is hidden.
			PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyInternetConnectionErrorPopup");
			_internetConnectionErrorPopup.Hide();
		}



		private void ShowWindowInner(object someObject)
		{
			_internetConnectionErrorPopup.Show();
		}

		private void SubscribeToInternetConnectionErrorPopupEvents()
		{
			_internetConnectionErrorPopup.OnCloseTryLaterButtonClickEvent += OnCloseTryLaterButtonClickHandler;
		}

		private void UnsubscribeFromInternerConnectionErrorPopupEvents()
		{
			_internetConnectionErrorPopup.OnCloseTryLaterButtonClickEvent -= OnCloseTryLaterButtonClickHandler;
		}



		private void OnCloseTryLaterButtonClickHandler()
		{
			HideWindow();
		}
	}
}
