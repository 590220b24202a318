/*
 * Credits popup that rebuilds its contents from a JSON text resource named Credits. Init, run from
 * Awake, destroys any existing groups. It then reads each entry of the "groups" array as a name
 * plus an "items" array of strings and creates one CreditsGroup per entry. A single counter is
 * shared by all groups, so icon sides alternate across every line. Showing and hiding come from
 * the base animated popup, with the object activated before show and deactivated after hide.
 */
using System.Collections.Generic;

using UnityEngine;

using CalveVel.View.Popups;

using Boomlagoon.JSON;

namespace BubbleBirds5.View.Settings
{
	public class CreditsView : PopupAnimated
	{
		[SerializeField]
		private CreditsGroup _creditsGroupPrefab;
		[SerializeField]
		private CreditsItem _creditsItemPrefab;
		[SerializeField]
		private UIButton _closeButton;
		[SerializeField]
		private UITable _groupsTable;
		[SerializeField]
		private UIScrollView _scrollView;

		private void Awake()
		{
			UIEventListener.Get(_closeButton.gameObject).onClick = CloseButtonOnClick;
			Init();
		}

		private void CloseButtonOnClick(GameObject go)
		{
			Hide();
		}

		public override void Show()
		{ 
			base.Show();
		}

		public override void BeforeShow()
		{
			NGUITools.SetActiveSelf(gameObject, true);
			NGUITools.SetActiveChildren(gameObject, true);

			// The bar is set to 0.01 here and to 0 in AfterShow, so the last assignment is always
			// a change of value that leaves the bar at 0.
			_scrollView.verticalScrollBar.value = 0.01f;
		}

		public override void AfterShow()
		{
			base.AfterShow();

			_scrollView.verticalScrollBar.value = 0f;
		}

		public override void Hide()
		{
			base.Hide();
		}

		public override void AfterHide()
		{
			base.AfterHide();
			
			NGUITools.SetActiveChildren(gameObject, false);
			NGUITools.SetActiveSelf(gameObject, false);

		}

		public void Init()
		{
			var curGroups = _groupsTable.GetComponentsInChildren<CreditsGroup>();
			var count = curGroups.Length;
			for (int i = 0; i < count; i++)
			{
				// DestroyImmediate removes the old groups at once, so the table does not lay them
				// out together with the new ones.
				DestroyImmediate(curGroups[i].gameObject);
			}

			var creditsJsonAsset = (TextAsset)Resources.Load("Credits", typeof(TextAsset));
			// Starting at 1 means the first credits line keeps its icon position and the next one
			// is mirrored.
			var counter = 1;
			var obj = JSONObject.Parse(creditsJsonAsset.text);
			var groups = obj.GetArray("groups");
			count = groups.Length;
			for (int i = 0; i < count; i++)
			{
				var name = groups[i].Obj.GetString("name");

				var itemNames = new List<string>();

				var items = groups[i].Obj.GetArray("items");
				var itemsCount = items.Length;
				for (int j = 0; j < itemsCount; j++)
				{
					itemNames.Add(items[j].Str);
				}

				var go = NGUITools.AddChild(_groupsTable.gameObject, _creditsGroupPrefab.gameObject);
				var group = go.GetComponent<CreditsGroup>();
				group.SetItems(itemNames.ToArray(), _creditsItemPrefab, ref counter);
				group.Name = name;
			}

			_groupsTable.Reposition();
			_scrollView.ResetPosition();
		}
	}
}
