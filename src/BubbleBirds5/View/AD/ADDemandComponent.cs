/*
 * Moves a UIWidget up by the banner height while an ad banner is shown and restores its original
 * anchor offsets when the banner hides. Awake saves the original offsets, subscribes to
 * ADController.BannerShowChanged, and applies the shift at once if a banner is already showing.
 * OnDestroy unsubscribes. The _offsetApplied flag stops repeated show events from stacking the
 * shift.
 */
using System.Collections;
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.AD
{
    [RequireComponent(typeof(UIWidget))]
    public class ADDemandComponent : MonoBehaviour
    {
        private UIWidget _widget;

        private int _bottomOffset;
        private int _topOffset;

        private bool _offsetApplied;

        private void Awake()
        {
            _widget = GetComponent<UIWidget>();

            // These values are read before any shift is applied, so ResetOffset can restore the
            // widget's authored position.
            _bottomOffset = _widget.bottomAnchor.absolute;
            _topOffset = _widget.topAnchor.absolute;

            PermanentSingleton<ADController>.Instance.BannerShowChanged += InstanceOnBannerShowChanged;

            if (PermanentSingleton<ADController>.Instance.BannerShowed)
                InstanceOnBannerShowChanged(PermanentSingleton<ADController>.Instance.BannerShowed);
        }

        private IEnumerator BannerShowChanged()
        {
            yield return new WaitForSeconds(5f);
            PermanentSingleton<ADController>.Instance.BannerShowChanged += InstanceOnBannerShowChanged;
            if (PermanentSingleton<ADController>.Instance.BannerShowed)
                InstanceOnBannerShowChanged(PermanentSingleton<ADController>.Instance.BannerShowed);
        }

        private void InstanceOnBannerShowChanged(bool b)
        {
            if (b)
            {
                if(_offsetApplied)
                    return;

                _offsetApplied = true;
                // The offset is 115% of the banner height; for a height of 87 that is 100.05,
                // which SetBottomOffset truncates to 100.
                SetBottomOffset(PermanentSingleton<ADController>.Instance.BannerSize.y * 1.15f);
            }
            else
            {
                ResetOffset();
            }
        }

        private void OnDestroy()
        {
            if (PermanentSingleton<ADController>.Instance != null)
            {
                PermanentSingleton<ADController>.Instance.BannerShowChanged -= InstanceOnBannerShowChanged;
            }
        }

        private void ResetOffset()
        {
            _offsetApplied = false;
            _widget.bottomAnchor.absolute = _bottomOffset;
            _widget.topAnchor.absolute = _topOffset;
        }

        private void SetBottomOffset(float offset)
        {
            // Both anchors move by the same amount, so the widget keeps its height. The cast to
            // int truncates the fraction.
            _widget.bottomAnchor.absolute += (int) offset;
            _widget.topAnchor.absolute += (int) offset;
            _widget.UpdateAnchors();
        }
    }
}
