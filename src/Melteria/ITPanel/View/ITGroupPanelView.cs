/*
 * Window that lists a group's entries in an NGUI table. SetGroup walks the items and reuses the
 * view in the same slot when its type matches the item's ViewType; otherwise it loads a prefab
 * named after that type from Resources. It then initialises and shows each item and destroys the
 * views no longer used, before the table repositions. The back button asks ITPanelController for
 * the previous group.
 */
using Assets.Scripts.View.Window;
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Melteria.ITPanel.View
{
	public class ITGroupPanelView : BaseWindow<ITGroupPanelView.ITPanelParams>
	{
		[SerializeField]
		private UIButton _btnBack;
		[SerializeField]
		private UITable _table;

		private List<IITView> _itemViews = new List<IITView> ();

		public void SetGroup(ITGroup group)
		{
			CreateItemViews(group);
			Reposition();
		}

		private void Awake()
		{
			_btnBack.onClick.Add (new EventDelegate(OnClickBack));
		}

		private void OnClickBack()
		{
			Singleton<ITPanelController>.Instance.ShowPreviosGroup ();
		}

		private void CreateItemViews(ITGroup group)
		{
			List<IITView> currentViews = new List<IITView> ();
			for (int i = 0; i < group.Items.Count; i++)
			{
				var item = group.Items[i];
				if (!item.IsAvaliable)
				{
					continue;
				}

				var view = GetView(i);
				// Views are matched by item index against the previous list, so a missing or
				// mismatched type gets a fresh instance. The old view in that slot is later
				// destroyed by RemoveUnusedView.
				if (view == null || view.GetType () != item.ViewType) {
					view = CreateView(item.ViewType, _table.transform);
				}

				if (view != null) {
					item.Init (view);
					item.OnShow();
					currentViews.Add (view);
				}
			}
			RemoveUnusedView (currentViews, _itemViews);
			_itemViews = currentViews;
		}

		private void Reposition()
		{
			_table.repositionNow = true;
		}

		private void RemoveUnusedView(List<IITView> nViews, List<IITView> oldViews)
		{
			// Any old view not placed in the new list is destroyed, so a shorter group or
			// unavailable items shrink the table.
			List<IITView> forDel = oldViews.FindAll (x => !nViews.Contains(x));
			foreach (var view in forDel) {
				UnityEngine.Object.Destroy (view.gameObject);
			}
		}


		#region Utils

		private IITView GetView(int index)
		{
			if (_itemViews.Count > index) {
				return _itemViews [index];
			}
			return null;
		}

		private IITView CreateView(Type type, Transform parent)
		{
			// The prefab must sit in a Resources folder under the exact class name, for example
			// ITInfoView. If it is missing or lacks an IITView component, an error is logged and
			// the item is skipped.
			var resource = Resources.Load (type.Name);
			IITView result = null;
			if (resource != null) {
				var obj = UnityEngine.Object.Instantiate(resource as GameObject, parent);
				result = obj.GetComponent<IITView> ();
			}

			if (result == null) {
				Debug.LogErrorFormat ("Don`t find view type: {0}", type);
			}

			return result;
		}


		public class ITPanelParams : DefaultWindowParam
		{
			public ITGroup Group;
		}

		#endregion



	}
}
