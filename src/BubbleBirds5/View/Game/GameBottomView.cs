/*
 * Lifts a bottom UI strip above an ad banner. It listens to the ad controller's banner notices
 * from Awake until OnDestroy. Its local height is the configured _bottomOffset, plus the banner
 * height times 1.15 while a banner is showing.
 */
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Game
{
	public class GameBottomView : MonoBehaviour
	{
		[SerializeField] private float _bottomOffset;

        private bool _offsetApplied;

		public void Awake()
		{
			ResetOffset();
			PermanentSingleton<ADController>.Instance.BannerShowChanged += InstanceOnBannerShowChanged;
			// Covers a banner that was already showing before the subscription was made.
			if (PermanentSingleton<ADController>.Instance.BannerShowed)
			{
				InstanceOnBannerShowChanged(PermanentSingleton<ADController>.Instance.BannerShowed);
			}
		}

		private void OnDestroy()
		{
			if (PermanentSingleton<ADController>.Instance != null)
			{
				PermanentSingleton<ADController>.Instance.BannerShowChanged -= InstanceOnBannerShowChanged;
			}
		}

        private void InstanceOnBannerShowChanged(bool b)
        {
            if (b)
            {
				// A repeated shown notice keeps the first offset. With a banner height of 100, the
				// strip sits at _bottomOffset + 115.
				if (_offsetApplied)
				{
					return;
				}
                _offsetApplied = true;
                SetBottomOffset(PermanentSingleton<ADController>.Instance.BannerSize.y * 1.15f);
            }
            else
            {
                ResetOffset();
            }
        }

		private void ResetOffset()
		{
			_offsetApplied = false;
			SetBottomOffset(0);
		}
		private void SetBottomOffset(float bannerOffset)
		{
			// x and z are reset to 0 on every call.
			transform.localPosition = new Vector3(0, _bottomOffset + bannerOffset, 0);
		}

		public float GetBottomOffset()
		{
			return transform.localPosition.y;
		}
	}
}
