using System;
using BubbleBirds5.View.Animation;
using UnityEngine;

namespace BubbleBirds5.View.Map
{
	/// <summary>
	/// Menu of the map screen: the top bar, the news, settings, space and portal buttons and the
	/// unread message badge. MapViewController listens to its button events.
	/// </summary>
	public class MapMenuView : AnimationViewCompanentBase
	{
		[SerializeField]
		private MapTopView _mapTopView;

		[SerializeField]
		private UIButton _newsButton;

		[SerializeField]
		private UIButton _settingsButton;

		[SerializeField]
		private UIButton _spaceButton;

		[SerializeField]
		private UILabel _messageCountLabel;

		[SerializeField]
		private GameObject _messageCountBadge;

		[SerializeField]
		private UIGrid _buttonsGrid;

		private UIButton _portalButton;
		private int _messageCount;

		public event Action NewsButtonClicked;
		public event Action SettingsButtonClicked;
		public event Action SpaceButtonClicked;
		public event Action PortalButtonClicked;

		public MapTopView MapTopView
		{
			get { return _mapTopView; }
		}

		/// <summary>
		/// Number of unread messages; the badge is shown only when there is at least one.
		/// </summary>
		public int MessageCount
		{
			get { return _messageCount; }
			set
			{
				_messageCount = value;
				if (_messageCountLabel != null)
					_messageCountLabel.text = _messageCount.ToString();
				if (_messageCountBadge != null)
					NGUITools.SetActive(_messageCountBadge, _messageCount > 0);
			}
		}

		/// <summary>
		/// The portal button belongs to the location loaded on the map, so it is set for each
		/// location.
		/// </summary>
		public void SetButtonPortal(UIButton portalButton)
		{
			if (_portalButton != null)
				UIEventListener.Get(_portalButton.gameObject).onClick = null;

			_portalButton = portalButton;

			if (_portalButton != null)
				UIEventListener.Get(_portalButton.gameObject).onClick = OnPortalButtonClicked;
		}

		/// <summary>
		/// Lays the buttons out again after one of them was shown or hidden.
		/// </summary>
		public void RepositionBtn()
		{
			if (_buttonsGrid != null)
				_buttonsGrid.Reposition();
		}

		//--callbacks--
		void Awake()
		{
			// The menu starts shown: MapViewController's end-of-location handling waits on Showed.
			Show();
			UIEventListener.Get(_newsButton.gameObject).onClick = OnNewsButtonClicked;
			UIEventListener.Get(_settingsButton.gameObject).onClick = OnSettingsButtonClicked;
			UIEventListener.Get(_spaceButton.gameObject).onClick = OnSpaceButtonClicked;
		}

		private void OnNewsButtonClicked(GameObject go)
		{
			if (NewsButtonClicked != null)
				NewsButtonClicked();
		}

		private void OnSettingsButtonClicked(GameObject go)
		{
			if (SettingsButtonClicked != null)
				SettingsButtonClicked();
		}

		private void OnSpaceButtonClicked(GameObject go)
		{
			if (SpaceButtonClicked != null)
				SpaceButtonClicked();
		}

		private void OnPortalButtonClicked(GameObject go)
		{
			if (PortalButtonClicked != null)
				PortalButtonClicked();
		}
	}
}
