/*
 * Abstract base for offer preview items. It keeps the offer passed to Initialize and fades any
 * Spine skeletons assigned in the inspector. The fade-in runs when the object is enabled, and the
 * fade-out runs on deactivation; both tween one shared color field with DOTween. While enabled, it
 * reruns the subclass's price refresh whenever the shop item container change event fires.
 * Subclasses provide the buy-callback wiring and the price update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Model.Shop;
using Spine.Unity;
using DG.Tweening;
using BubbleBirds5.GlobalEvents;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.Offers.View
{
    public abstract class OfferNewsItemBase : MonoBehaviour, IOfferItemNews
    {
        [SerializeField] List<SkeletonAnimation> _spineAnimtors = new List<SkeletonAnimation>();

        protected Logic.IOffer _offer;

        Color _clAlpha = Color.white;
        Color _clAlpha0 = new Color(1, 1, 1, 0);
        Color _clAlpha1 = new Color(1, 1, 1, 1);

        /// <summary>
        /// Spine fades are skipped entirely when no skeletons are assigned.
        /// </summary>
        bool IsNeedAnimSpine => _spineAnimtors != null && _spineAnimtors.Count > 0;

        /// <summary>
        /// Starts the 0.15 s fade-out tween, then destroys the whole GameObject.
        /// </summary>
        public void Destroy()
        {
            OnDeactive();
            Destroy(gameObject);
        }

        public virtual void Initialize(Logic.IOffer offer)
        {
            _offer = offer;
        }

        public virtual void OnActive()
        {
            if (IsNeedAnimSpine)
            {
                // Sets alpha to 0 at once; the visible 0→1 fade over 0.3 s comes from OnEnable.
                SetColorSpine(_clAlpha0);
            }
        }

        public virtual void OnDeactive()
        {
            if (IsNeedAnimSpine)
            {
                SpineColorAnim(_clAlpha1, _clAlpha0, 0.15f);
            }
        }

        private void OnEnable()
        {
            if (IsNeedAnimSpine)
            {
                SpineColorAnim(_clAlpha0, _clAlpha1, 0.3f);
            }

            GEvents.AddListener<GE_Shop.ChangeShopItemContainer>(OnChangeShopItem);
        }
        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Shop.ChangeShopItemContainer>(OnChangeShopItem);
        }

        private void SpineColorAnim(Color clStartAlpha, Color clEndAlpha, float time)
        {
            _clAlpha = clStartAlpha;
            SetColorSpine(_clAlpha);

            // Killing tweens targeted at this object first means a running fade cannot keep
            // writing _clAlpha next to the new one. SetTarget lets the next call find and kill
            // this tween.
            DG.Tweening.DOTween.Kill(this);
            DG.Tweening.DOTween.To(() => _clAlpha, x => _clAlpha = x, clEndAlpha, time)
                .OnUpdate(OnUpdateAlphaSpine).SetTarget(this);
        }

        private void OnChangeShopItem(GE_Shop.ChangeShopItemContainer data)
        {
            UpdateShopItemPrice();
        }

        private void OnUpdateAlphaSpine()
        {
            // Called on each tween update to push the interpolated _clAlpha into every skeleton.
            SetColorSpine(_clAlpha);
        }

        private void SetColorSpine(Color val)
        {
            if (_spineAnimtors != null)
            {
                foreach (var item in _spineAnimtors)
                {
                    item.Skeleton.SetColor(val);
                }
            }
        }

        /// <summary>
        /// OfferNewsView sets this before Initialize and passes its purchase handler.
        /// </summary>
        public abstract void SetBuyCallback(Action<IShopItem> callback);
        /// <summary>
        /// For items require dynamic update
        /// </summary>
        protected abstract void UpdateShopItemPrice();
    }

}
