/*
 * Keeps the no-ads object active exactly when ADController reports the view is needed. The state
 * is checked on Awake and OnEnable, and on each banner-ads state event while enabled.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Settings;

public class NoAdsVisiableViewChecker : MonoBehaviour {

	[SerializeField] GameObject _objNoAds;

	private void Awake() {
		UpdateState();
	}

	private void OnEnable() {
		UpdateState();
		// The listener is active only while enabled. Changes made while disabled are picked up by
		// the UpdateState call above.
		GEvents.AddListener<GE_Shop.ChangeStateBannerAds>(OnChangeStateABTestAds);
	}

	private void OnDisable() {
		GEvents.RemoveListener<GE_Shop.ChangeStateBannerAds>(OnChangeStateABTestAds);
	}

	void OnChangeStateABTestAds(GE_Shop.ChangeStateBannerAds data) {
		UpdateState();
	}

	void UpdateState() {
		if (_objNoAds != null) {
			NGUITools.SetActive(_objNoAds, PermanentSingleton<ADController>.Instance.NeedShowViewNoAds);
		}
	}
}
