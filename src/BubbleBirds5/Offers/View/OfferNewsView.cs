/*
 * Window that shows a single offer. OnInit wires the close button and adds a fabric component that
 * loads the item prefabs. Before showing, SetOffer keeps the current item view if its type matches
 * the offer's TypeUI; otherwise it replaces the view with a newly instantiated one. It then hooks
 * purchases, initialises and activates the item, and refreshes the timer. The timer label updates
 * on every server-time event and switches animation when the remaining time reaches zero. A
 * successful purchase or the close button hides all windows, and OnAfterHide runs the caller's
 * onHideWindow callback.
 */
using Assets.Scripts.View.Window;
using BubbleBirds5.GlobalEvents;
using System;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Offers.View
{
    public class OfferNewsView : BaseWindow<OfferNewsView.ShowParameters>
    {
        public class ShowParameters : DefaultWindowParam
        {
            public Logic.IOffer offer;

            public Action onHideWindow;
        }

        [SerializeField] UILabel _lbTimer;
        [SerializeField] Animation _animTimer;
        [SerializeField] UIButton _btnClose;

        [SerializeField] Transform _pointAchorNewsItem;

        bool _isPlayAnimEndTime;

        Logic.IOffer _currentOffer;

        IOfferNewsViewFabric _offerNewsViewFabric;
        IOfferItemNews _offerNewsItem;

        bool _enableLog = false;

        public override void OnInit()
        {
            // Set before base.OnInit runs.
            showDarkBack = false;

            // Clearing first keeps a repeated OnInit from stacking a second HideWindow handler.
            _btnClose.onClick.Clear();
            _btnClose.onClick.Add(new EventDelegate(HideWindow));

            // The fabric is added at runtime and loads its prefab list once here; SetOffer depends
            // on it to create item views.
            _offerNewsViewFabric = gameObject.AddComponent<OfferNewsViewFabric>();
            _offerNewsViewFabric.Initialize();

            base.OnInit();
        }

        protected override void OnPreShowWindow(ShowParameters data)
        {
            if (data != null && data.offer != null)
                SetOffer(data.offer);
            else
                Debug.LogError("Error show offer news!!! data or offer is null!");

            base.OnPreShowWindow(data);

            // Logged each time the window is about to show, including when the offer was missing.
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogStoreOpened("Special", "Shop", "hard");
        }

        protected override void OnAfterHide()
        {
            // onHideWindow is optional and runs before the base hide handling.
            if (Parameters != null && Parameters.onHideWindow != null)
                Parameters.onHideWindow();

            base.OnAfterHide();
        }

        private void OnEnable()
        {
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        }

        void SetOffer(Logic.IOffer offer)
        {
            _currentOffer = offer;

            if (offer == null)
            {
                Debug.LogErrorFormat("Error!!! Don`t show offerNews, is null offer");
                return;
            }

            // A view whose concrete type already equals offer.TypeUI is reused and re-initialised.
            // Otherwise the old view is destroyed, which also starts its fade-out, and a new one
            // is created under the anchor.
            if (_offerNewsItem == null || _offerNewsItem.GetType() != offer.TypeUI)
            {
                if (_offerNewsItem != null)
                {
                    _offerNewsItem.Destroy();
                    _offerNewsItem = null;
                }

                _offerNewsItem = _offerNewsViewFabric.CreateViewOffer(offer, _pointAchorNewsItem);
            }

            // The fabric returns null when no loaded prefab has the requested type.
            if (_offerNewsItem == null)
            {
                Debug.LogErrorFormat("Error!!! Don`t create offerNewsItem, type {0}", offer.TypeUI);
                return;
            }

            if (_enableLog)
                Debug.LogFormat("Show Offer News {0} : {1}", _currentOffer.IdAddShopItems[0], _offerNewsItem);

            _offerNewsItem.SetBuyCallback(BuyShopItem);
            _offerNewsItem.Initialize(_currentOffer);
            // OnActive zeroes the skeleton alpha; the fade-in itself comes from the item's
            // OnEnable.
            _offerNewsItem.OnActive();

            UpdateTimer();
        }

        void HideWindow()
        {
            Singleton<WindowController>.Instance.HideAll();
        }

        void OnUpdateTime(GE_Common.UpdateServerTime data)
        {
            UpdateTimer();
        }

        void UpdateTimer()
        {
            if (_currentOffer != null)
            {
                // Seconds are truncated to int, so 0.9 s remaining already counts as zero and
                // starts the end-time animation.
                SetAnimEndTime((int)_currentOffer.Timer.RemainTime.TotalSeconds == 0);
                _lbTimer.text = TimeManager.GetHourTimer(_currentOffer.Timer.RemainTime.TotalSeconds, 3);
            }
        }

        void BuyShopItem(IShopItem shopItem)
        {
            if (shopItem != null)
            {
                Singleton<Controller.Shop.ShopViewController>.Instance.TryPurchaseShopItem(shopItem, OnPurchase, false);
            }
        }

        void OnPurchase(ShopResult res)
        {
            // Only a successful purchase closes the windows; a failed one leaves the offer open.
            if (res.Success)
                Singleton<WindowController>.Instance.HideAll();
        }

        protected override void OnBeforeHide()
        {
            if (_offerNewsItem != null)
                _offerNewsItem.OnDeactive();
            base.OnBeforeHide();
        }

        private void SetAnimEndTime(bool val, bool force = false)
        {
            if (_animTimer != null)
            {
                // The animation restarts only when the state flips, or when forced. Repeated timer
                // ticks in the same state therefore do not replay it.
                if (_isPlayAnimEndTime != val || force)
                {
                    _isPlayAnimEndTime = val;

                    if (val)
                        _animTimer.Play("NullTimerWhite");
                    else
                        _animTimer.Play("DefaultWhite");
                }
            }
        }
    }
}
