/*
 * Shows a map portal whose state follows the progress of the current location. Start plays the
 * closed animation, checks progress and checks again on each profile change, and OnDestroy drops
 * that subscription. A passed location opens the portal at once, unless the navigation context
 * says a location or the game has just ended. In that case the button is enabled and the opening
 * animation plays after a delay. Any other state disables the button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.View.Map;
using UnityEngine;

public class PortalView : MapControl
{
	private const string CLOSED_PORTAL_ANIMATION = "teleport_closed";

	private const string OPENING_PORTAL_ANIMATION = "teleport_opening";

	private const string OPEN_PORTAL_ANIMATION = "teleport_open";

	private const float DELAYED_TIME = 3f;

	[SerializeField]
	private UIButton _portalButton;

	[SerializeField]
	private GameObject _closedDoor;

	[SerializeField]
	private GameObject _openDoor;

	[SerializeField]
	private Animation _portalAnimation;

	public UIButton PortalButton
	{
		get
		{
			return this._portalButton;
		}
	}

	public bool IsOpened()
	{
		// The open state is read from whether the open door object is active.
		return this._openDoor.gameObject.activeSelf;
	}

	/// <summary>
	/// Swaps the closed door for the open one and enables the button; the open animation plays only
	/// when inGame is true.
	/// </summary>
	public void OpenDoor(bool inGame = false)
	{
		NGUITools.SetActive(this._closedDoor.gameObject, false);
		NGUITools.SetActive(this._openDoor.gameObject, true);
		this._portalButton.isEnabled = true;
		if (inGame)
		{
			this.PlayAnimation(OPEN_PORTAL_ANIMATION);
		}
	}

	public void OnDestroy()
	{
		if (PermanentSingleton<ProfileController>.Instance != null)
		{
			PermanentSingleton<ProfileController>.Instance.ProfileChanged -= new Action<BubbleBirds5.Model.Profile.Profile>(this.OnProfileChanged);
		}
	}

	public void Start()
	{
		this.PlayAnimation(CLOSED_PORTAL_ANIMATION);
		this.CheckProgress();
		PermanentSingleton<ProfileController>.Instance.ProfileChanged += new Action<BubbleBirds5.Model.Profile.Profile>(this.OnProfileChanged);
	}

	private void OnProfileChanged(BubbleBirds5.Model.Profile.Profile profile)
	{
		this.CheckProgress();
	}

	private void CheckProgress()
	{
		// Without a map view controller there is no current location to check, so the portal is
		// left as it is.
		if (!Singleton<MapViewController>.Exist)
		{
			return;
		}
		LocationViewManager currentLocationView = Singleton<MapViewController>.Instance.CurrentLocationView;
		LocationStaticData locationStaticDataByLocationName = LocationDataBase.Instance.GetLocationStaticDataByLocationName(currentLocationView.MainLocation.LocationName);
		ILocationModel locationModel = LocationFactory.CreateLocationModel(locationStaticDataByLocationName);
		if (locationModel.CurrentState == LocationState.Passed)
		{
			bool locationJustFinished = CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance.Context.Contains("EndLocation") || CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance.Context.Contains("EndGame");
			if (!locationJustFinished)
			{
				this.OpenDoor(false);
				this.PlayAnimation(OPEN_PORTAL_ANIMATION);
			}
			else
			{
				// The doors are not swapped on this path; only the button and the opening
				// animation change.
				this._portalButton.isEnabled = true;
				// Waits DELAYED_TIME (3 seconds) before the opening animation starts.
				base.StartCoroutine(DelayedAction(DELAYED_TIME, delegate ()
				{
					this.PlayAnimation(OPENING_PORTAL_ANIMATION);
				}));
			}
		}
		else
		{
			this._portalButton.isEnabled = false;
		}
	}

	private void PlayAnimation(string animationName)
	{
		// Stopping first makes the named clip restart from its beginning.
		this._portalAnimation.Stop();
		this._portalAnimation.Play(animationName);
	}

	private IEnumerator DelayedAction(float delayedTime, Action action)
	{
		yield return new WaitForSeconds(delayedTime);
		if (action != null)
		{
			action();
		}
		yield break;
	}

	/// <summary>
	/// Context menu entries let each clip be played from the component's menu in the Unity editor.
	/// </summary>
	[ContextMenu("Play Closed Animation")]
	private void PlayClosedAnimation()
	{
		this.PlayAnimation(CLOSED_PORTAL_ANIMATION);
	}

	[ContextMenu("Play Opening Animation")]
	private void PlayOpeningAnimation()
	{
		this.PlayAnimation(OPENING_PORTAL_ANIMATION);
	}

	[ContextMenu("Play Opened Animation")]
	private void PlayOpenedAnimation()
	{
		this.PlayAnimation(OPEN_PORTAL_ANIMATION);
	}
}
