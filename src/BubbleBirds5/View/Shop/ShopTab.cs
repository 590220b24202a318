/*
 * Base class for a shop tab. It combines a visible flag and an active flag into the state of its
 * active and inactive markers and its content. Whenever the tab is both active and visible, it
 * calls the virtual RepositionItems, which in the base clears IsDirty. A click plays the tap sound
 * and raises TabClicked; the tab does not activate itself.
 */
namespace BubbleBirds5.View.Shop
{
	using System;
	using UnityEngine;
	using CalveVel.Model.Shop;
	using CalveVel.Helpers;

	public class ShopTab : MonoBehaviour
	{
		[SerializeField]
		protected UIButton _tabBtn;

		[SerializeField]
		private GameObject _activeState;
		[SerializeField]
		private GameObject _deActiveState;
		[SerializeField]
		private GameObject _objTabPromo;
		[SerializeField]
		private GameObject _objBlockerTab;

		public event Action<ShopTab> TabClicked;

		[SerializeField]
		private GameObject _content;
		public ShopItemsContainer.TabShopType typeTab;
		public string TabName;

		public bool IsDirty
		{
			get
			{
				return _isDirty;
			}
			private set
			{
				_isDirty = value;
			}
		}

		private bool _isVisible;
		private bool _isActive;
		/// <summary>
		/// The flag starts true, so a new tab reports that it needs layout until its first
		/// reposition.
		/// </summary>
		private bool _isDirty = true;

		public void Awake()
		{
			_tabBtn.onClick.Add(new EventDelegate(OnClickTab));
		}

		public void SetVisible(bool val)
		{
			_isVisible = val;
			UpdateTabState();
		}

		public virtual void SetActive(bool isActive)
		{
			_isActive = isActive;
			UpdateTabState();
		}

		public void SetDirty()
		{
			IsDirty = true;
		}

		public virtual void RepositionItems()
		{
			IsDirty = false;
		}

		public virtual void SetItems(System.Collections.Generic.List<ShopItemView> items)
		{

		}

		/// <summary>
		/// Active and visible shows the active marker and the content and triggers a reposition.
		/// Inactive and visible shows only the inactive marker. Not visible hides all three.
		/// </summary>
		private void UpdateTabState()
		{
			NGUITools.SetActive(_activeState, _isActive && _isVisible);
			NGUITools.SetActive(_deActiveState, !_isActive && _isVisible);
			NGUITools.SetActive(_content, _isActive && _isVisible);

			if (_isActive && _isVisible)
			{
				RepositionItems ();
			}
		}

		private void OnClickTab()
		{
			CalveVel.Helpers.Singleton.PermanentSingleton<Controller.AudioManager>.Instance.PlayEffect(Controller.AudioManager.ClipType.TapButton, 1f, 1f, -1);

			if (TabClicked != null)
			{
				TabClicked(this);
			}
		}
	}
}
