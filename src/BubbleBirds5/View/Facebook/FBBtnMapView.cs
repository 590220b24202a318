/*
 * Map button for connecting to Facebook, shown in one of two looks: a reward look while the
 * current profile user is not a Facebook user, and a default look once it is. The look is
 * refreshed when the button is enabled and whenever a ConnectToFacebook global event arrives while
 * it is enabled. Clicks are passed on through OnClick.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Facebook
{
	public class FBBtnMapView : MonoBehaviour
	{
		public event Action OnClick;

		private bool IsActiveRewardForConnect
		{
			get
			{
				return PermanentSingleton<ProfileController>.Instance.Current.User.Type != CalveVel.Users.UserType.Facebook;
			}
		}

		private void Awake()
		{
			this._btn.onClick.Add(new EventDelegate(this.OnClickBtn));
		}

		private void OnEnable()
		{
			// The button listens only while enabled, and the refresh here picks up a connection
			// made while it was disabled.
			GEvents.AddListener<ConnectToFacebook>(new EventsManager<GlobalEvent>.EventDelegate<ConnectToFacebook>(this.OnConnectToFB));
			this.CheckStateBtn();
		}

		private void OnDisable()
		{
			GEvents.RemoveListener<ConnectToFacebook>(new EventsManager<GlobalEvent>.EventDelegate<ConnectToFacebook>(this.OnConnectToFB));
		}

		private void OnConnectToFB(ConnectToFacebook data)
		{
			this.CheckStateBtn();
		}

		/// <summary>
		/// Both looks are turned off first so that exactly one is active afterwards.
		/// </summary>
		private void CheckStateBtn()
		{
			NGUITools.SetActive(this._rewardStateBtn, false);
			NGUITools.SetActive(this._defaultStateBtn, false);
			if (this.IsActiveRewardForConnect)
			{
				NGUITools.SetActive(this._rewardStateBtn, true);
			}
			else
			{
				NGUITools.SetActive(this._defaultStateBtn, true);
			}
		}

		private void OnClickBtn()
		{
			if (this.OnClick != null)
			{
				this.OnClick();
			}
		}

		[SerializeField]
		private GameObject _rewardStateBtn;
		[SerializeField]
		private GameObject _defaultStateBtn;
		[SerializeField]
		private UIButton _btn;
	}
}
