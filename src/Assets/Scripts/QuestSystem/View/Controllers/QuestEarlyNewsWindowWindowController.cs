/*
 * Controller for the early news window about quests. It binds a QuestEarlyNewsWindow, gives it a
 * localized title built from the unlock level, and shows it through the shared
 * ShowQueueController. When the queue reaches the item, the animated popup singleton is hidden and
 * the window is shown; the OK button hides the window and completes the queue item.
 */
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;
using BubbleBirds5.Queue;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
	public class QuestEarlyNewsWindowWindowController : IQuestEarlyNewsWindowController, IViewDisposable
	{
		/// <summary>
		/// The localized text for this key is passed to string.Format with the unlock level as its
		/// only argument, so an unlock level of 12 fills a {0} placeholder with 12.
		/// </summary>
		private const string WINDOW_TITLE_KEY = "News/News_aboutQuests_text3";

		private QuestEarlyNewsWindow _questEarlyNewsWindow;



		/// <summary>
		/// Gates the debug log written in the OK button handler.
		/// </summary>
		private bool _enableLog;



		private QuestEarlyNewsWindowWindowController() { }

		public static IQuestEarlyNewsWindowController Create()
		{
			return new QuestEarlyNewsWindowWindowController();
		}



		public void DisposeView()
		{	
			UnsubscribeFromWindowEvents();
		}

		public void InitWindow(QuestEarlyNewsWindow window)
		{
			_questEarlyNewsWindow = window;
			SubscribeToWindowEvents();
		}

		/// <summary>
		/// InitWindow must run first, because the formatted title is handed straight to the bound
		/// window.
		/// </summary>
		public void InitTitle(int unlockLevel)
		{
			string title = ScriptLocalization.Get(WINDOW_TITLE_KEY);
            string localizedTitle = string.Format(title, unlockLevel);
			_questEarlyNewsWindow.InitTitle(localizedTitle);
		}

		public void ShowWindow()
		{
			PermanentSingleton<ShowQueueController>.Instance.RegisterItem(
				"keyQuestEarlyNewsWindow", ShowWindowInner, 4);
		}

		public void HideWindow()
		{
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQuestEarlyNewsWindow");
			_questEarlyNewsWindow.Hide(true);
		}



		private void ShowWindowInner(object parameters)
		{
			// The animated popup singleton is hidden before this window opens.
			Singleton<PopupAnimatedController>.Instance.Hide();
			_questEarlyNewsWindow.Show(new EarlyNewsWindowParam());
		}

		#region Window Subscription

		private void SubscribeToWindowEvents()
		{
            _questEarlyNewsWindow.OnOkButtonClickEvent += OnOkButtonClickHandler;
		}

		private void UnsubscribeFromWindowEvents()
		{
            _questEarlyNewsWindow.OnOkButtonClickEvent -= OnOkButtonClickHandler;
		}

		#endregion

		#region Window Subscription Handler

		private void OnOkButtonClickHandler()
		{
			if (_enableLog)
			{
				Debug.LogFormat("[{0}] OnOkButtonClickHandler - OK", GetType().Name);
			}

            HideWindow();
        }

        #endregion
    }
}
