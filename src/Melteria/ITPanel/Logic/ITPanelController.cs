/*
 * Singleton that owns the debug panel's state and navigation. Init enables multi-touch, creates
 * ITGroupFabric and turns the panel on only when the server config's debugPanel flag is true. The
 * group tree is built lazily, when CheckShowBtn finds the entry button may show. Show pushes
 * groups onto a history stack, and ShowGroup disposes the previous group before handing the new
 * one to ITPanelView. A loading-screen event or a two-finger hold re-evaluates whether the entry
 * button is visible.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using UnityEngine;
using Melteria.ITPanel.View;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.ServerConfig.Logic;
using BubbleBirds5.Controller;

namespace Melteria.ITPanel.Logic
{
	public class ITPanelController : Singleton<ITPanelController>
	{
		private const string KEY_CONFIG_DEBUG_PANEL = "debugPanel"; 

		public static Action<bool> OnChangeActive;

		[SerializeField]
		private ITPanelView _iTPanel;

		private	bool _needActiveBtn = true;

		private ITGroup _mainGroup;
		private ITGroup _currentGroup;
		private IITGroupFabric _groupFabric;
		/// <summary>
		/// The top of the stack is the group on screen. Show pushes, ShowPreviosGroup pops, and
		/// Hide or hiding the button clears the stack.
		/// </summary>
		private Stack<ITGroup> _history = new Stack<ITGroup>();
		private bool _isActive;
		private bool _isInit;

		/// <summary>
		/// Two fingers must stay down for more than 0.3 seconds of summed frame time to toggle the
		/// button, and it toggles only once per hold. Lifting a finger resets the timer and rearms
		/// the toggle.
		/// </summary>
		private float _needTimePress = 0.3f;
		private float _curTimerPress = 0;
		private bool _alreadySwitchStateBtn = false;


		#region public API

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				if(_isActive == value)
				{
					return;
				}

				_isActive = value;
				if(OnChangeActive != null)
				{
					OnChangeActive(value);
				}
				CheckShowBtn();
			}
		}

		public override void Init()
		{
			Input.multiTouchEnabled = true;
			_groupFabric = new ITGroupFabric();
			// The setter calls CheckShowBtn only when the value changes. The explicit call below
			// covers the case where it stays false.
			IsActive = CanActivePanel; 
			CheckShowBtn();
			base.Init();
		}

		public void Show()
		{
			if(_currentGroup == null)
			{
				Show(_mainGroup);
			}
			else
			{
				Show(_currentGroup);
			}
		}

		/// <summary>
		/// A null group is ignored, so nothing is pushed or shown before the tree exists, when
		/// _mainGroup is still null.
		/// </summary>
		public void Show(ITGroup group = null)
		{
			if(group == null)
			{
				return;
			}
			_history.Push(group);
			ShowGroup(group);
		}

		/// <summary>
		/// With only one group on the stack there is nothing to go back to. Null is then passed,
		/// and ShowGroup falls through to Hide, closing the panel.
		/// </summary>
		public void ShowPreviosGroup()
		{
			ITGroup group = null;
			if (_history.Count > 1)
			{
				_history.Pop();
				group = _history.Peek();
			}
			ShowGroup(group);
		}

		public void Hide()
		{
			if (_currentGroup != null)
			{
				_currentGroup.Dispose();
			}
			_currentGroup = null;
			_history.Clear();
			_iTPanel.HideGroup();

		}

		public void UpdateCurrentGroup()
		{
			if (_currentGroup != null)
			{
				ShowGroup(_currentGroup);
			}
		}
		#endregion


		private void OnEnable()
		{
			GEvents.AddListener<ChangeShowLoading>(OnChangeShowLoading);
		}

		private void OnDisable()
		{
			GEvents.RemoveListener<ChangeShowLoading>(OnChangeShowLoading);
		}

		private void Update()
		{
			if(!IsActive)
			{
				return;
			}

			if (Input.touchCount == 2)
			{
				if(!_alreadySwitchStateBtn)
				{
					_curTimerPress += Time.deltaTime;
					if (_curTimerPress > _needTimePress)
					{
						_alreadySwitchStateBtn = true;
						_needActiveBtn = !_needActiveBtn;
						CheckShowBtn();
					}
				}
			}
			else
			{
				_curTimerPress = 0f;
				_alreadySwitchStateBtn = false;
			}

		}

		private void CheckShowBtn()
		{
			if(!IsActive)
			{
				_iTPanel.SetActiveBtn(false);
				return;
			}
			var need = false;
			// The button shows only when the panel is active, no loading screen is up and the
			// two-finger toggle has left it on. Otherwise the current group and history are
			// dropped.
			need = IsActive && !LoadingController.Instance.Showed && _needActiveBtn;
			if (!need)
			{
				_currentGroup = null;
				_history.Clear();
			}
			else if(!_isInit)
			{
				CreatePanelItems();
			}
			_iTPanel.SetActiveBtn(need);
		}

		private void OnChangeShowLoading(ChangeShowLoading e)
		{
			CheckShowBtn();
		}

		/// <summary>
		/// The previous group is disposed before the switch, even when UpdateCurrentGroup passes
		/// the same group again. A null group closes the panel through Hide.
		/// </summary>
		private void ShowGroup(ITGroup group)
		{
			if(_currentGroup != null)
			{
				_currentGroup.Dispose();
			}
			_currentGroup = group;
			if(_currentGroup != null)
			{
				_iTPanel.ShowGroup(_currentGroup);
			}
			else
			{
				Hide();
			}
		}

		private void CreatePanelItems()
		{
			_mainGroup = _groupFabric.CreateGroups();
		}

		private bool CanActivePanel
		{
			get
			{
				IServerConfigManager configManager = ConfigController.Instance.ConfigManager;
				return configManager.Contain(KEY_CONFIG_DEBUG_PANEL) && configManager.GetBool(KEY_CONFIG_DEBUG_PANEL);
			}
		}


		[ContextMenu("Active panel")]
		private void ForceActivePanel()
		{
			IsActive = true;
		}
		
	
	}
}
