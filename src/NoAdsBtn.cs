/*
 * On click, shows the no-ads popup to users who are not payable. Nothing happens if UIController
 * has no such view.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.MetaGame.View;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

public class NoAdsBtn : MonoBehaviour
{
	private void OnClick() {
		if (!PermanentSingleton<ShopManager>.Instance.IsUserPayable) {
			NoAdsNewsView view = Singleton<UIController>.Instance.Get<NoAdsNewsView>();
			if (view != null) {
				view.Show();
			}
		}
	}
}
