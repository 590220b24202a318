/*
 * Scene-side panel that owns the entry button and the group window. Clicking the button asks
 * ITPanelController to show its current group. ShowGroup opens the window if needed before filling
 * it, and HideGroup closes it.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using UnityEngine;
using Assets.Scripts.View.Window;
using Melteria.ITPanel.Logic;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.View
{
	public class ITPanelView : MonoBehaviour
	{
		[SerializeField]
		private ITGroupPanelView _groupView;
		[SerializeField]
		private GameObject _objBtn;
		[SerializeField]
		private UIButton _btnPanel;


		#region public API

		public void ShowGroup(ITGroup group)
		{
			if(!_groupView.IsShow)
			{
				_groupView.Show();
			}
			_groupView.SetGroup(group);
		}

		public void HideGroup()
		{
			_groupView.Hide();
		}

		/// <summary>
		/// Every call, whether it shows or hides the button, first closes an open window with
		/// Hide(false).
		/// </summary>
		public void SetActiveBtn(bool val)
		{
			if(_groupView.IsShow)
			{
				_groupView.Hide(false);
			}
			NGUITools.SetActive(_objBtn, val);
		}

		#endregion


		private void Awake()
		{
			_btnPanel.onClick.Add (new EventDelegate(OnClickBtn));
		}


		private void OnClickBtn()
		{
			Singleton<ITPanelController>.Instance.Show();
		}
	}
}
