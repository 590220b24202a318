/*
 * A shop item view with an extra info button. Tapping it plays the tap sound and asks the
 * ShopViewController singleton to open the info popup for this view.
 */
namespace BubbleBirds5.View.Shop
{
	using UnityEngine;
	using BubbleBirds5.Controller.Shop;

	public class ShopPermanentItemView : ShopItemView
	{
		[SerializeField]
		private UIButton _infoButton;

		public void Awake()
		{
			_infoButton.onClick.Add(new EventDelegate(InfoButtonOnClick));
		}

		private void InfoButtonOnClick()
		{
			CalveVel.Helpers.Singleton.PermanentSingleton<Controller.AudioManager>.Instance.PlayEffect(Controller.AudioManager.ClipType.TapButton, 1f, 1f, -1);
			CalveVel.Helpers.Singleton.Singleton<ShopViewController>.Instance.ShowInfoPopup(this);
		}
	}
}
