/*
 * Drives the offers news button and the automatic promo window. On enable it subscribes to offer
 * state, connect and payable events, each of which refreshes the button. It also queues the promo
 * through ShowQueueController for the first active offer that GameplaySettings marks for news. The
 * promo shows automatically once per session through a static flag, or again when the
 * NeenActiveOfferNews navigation context value is set. Showing it clears both, and hiding the
 * window completes the queue item.
 */
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Settings;
using BubbleBirds5.Shop.View;
using BubbleBirds5.View.Map;
using Facebook.Unity;
using UnityEngine;

namespace BubbleBirds5.Offers.View
{
    public class OfferNewsViewController : MonoBehaviour
    {
        [SerializeField] private ButtonOffersNews _btnOfferNews;

        /// <summary>
        /// Static, so it is shared by every instance and lasts for the whole session.
        /// </summary>
        private static bool _IsShowToCurrentSession = false;

        private IOffersController _offersController;
        private bool _enableLog= false;

        private bool IsActiveNewOfferOnlyNews
        {
            get
            {
                object obj = CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance
                    .GetContextValue("NeenActiveOfferNews");
                // A missing context value reads as false. Setting false removes the key instead of
                // storing false.
                return obj != null && (bool) obj;
            }
            set
            {
                if (value == true)
                {
                    CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance
                        .AddContextValue("NeenActiveOfferNews", true);
                }
                else
                {
                    CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance
                        .RemoveContextValue("NeenActiveOfferNews");
                }
            }
        }

        /// <summary>
        /// Lets a caller supply the offers controller. Awake passes the OffersController singleton.
        /// </summary>
        public void ConstructorSubstitute(IOffersController offersController)
        {
            _offersController = offersController;


            if (_btnOfferNews != null)
            {
                _btnOfferNews.SetClickCallback(new EventDelegate(OnBtnNewsClick));
            }
        }

        private void Awake()
        {
            // Unity runs Awake before OnEnable, so the controller is set before OnEnable uses it.
            ConstructorSubstitute(CalveVel.Helpers.Singleton.PermanentSingleton<OffersController>.Instance);
        }

        private void OnEnable()
        {
            GEvents.AddListener<GE_Offer.OfferChangeState>(OnChangeOfferState);
            GEvents.AddListener<GE_Common.ConnectToFacebook>(OnConnectToFBSuccess);
            GEvents.AddListener<GE_Shop.ChangeStatePayble>(OnChangeStatePayable);
            UpdateStateBtnPromoNews();
            AutoShowPromo();
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Offer.OfferChangeState>(OnChangeOfferState);
            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(OnConnectToFBSuccess);
            GEvents.RemoveListener<GE_Shop.ChangeStatePayble>(OnChangeStatePayable);
        }

        private IOffer GetCurrentOffer()
        {
            var offers = _offersController.GetActiveOffers();

            foreach (var offer in offers)
            {
                // The first match in the order returned by GetActiveOffers wins. Returns null when
                // no active offer is marked for news.
                if (GameplaySettings.Offers.IsShowNewsForOffer(offer.ID))
                {
                    return offer;
                }
            }

            return null;
        }

        private void ShowOfferNews()
        {
            CalveVel.Helpers.Singleton.Singleton<Controller.Shop.ShopViewController>.Instance.Show("Map");
        }

        private void AutoShowPromo()
        {

            // Example: the first enable in a session passes. Once the promo has been shown, later
            // enables skip it unless the context flag has been set again.
            if (!_IsShowToCurrentSession || IsActiveNewOfferOnlyNews)
            {
                if (CanShowPromo())
                {
                    var offer = GetCurrentOffer();
                    // The offer found here is handed back to OnShowPromo as its data argument.
                    CalveVel.Helpers.Singleton.PermanentSingleton<Queue.ShowQueueController>.Instance.RegisterItem("keyQueueStarterPackPromo", OnShowPromo, 10, offer);
                }
            }
        }

        private bool CanShowPromo()
        {
            return _offersController.IsExistAvaliableOffers() && _offersController.IsExistActiveOffers() &&
                   GetCurrentOffer() != null;
        }

        private void OnShowPromo(object data)
        {
            // Both flags are cleared before the window opens, so enabling again while the promo is
            // up does not queue it a second time.
            _IsShowToCurrentSession = true;
            IsActiveNewOfferOnlyNews = false;
            // Null when the queued data is not an IOffer, in which case AnalyticsLogShowOffer logs
            // nothing.
            IOffer offer = data as IOffer;
            AnalyticsLogShowOffer(offer);
            CalveVel.Helpers.Singleton.Singleton<WindowController>.Instance.Show<OfferNewsView>(new OfferNewsView.ShowParameters
            {
                offer = offer, 
                onHideWindow = OnHideOfferNewsView

            });
        }

        private void OnHideOfferNewsView()
        {
            // Uses the same key as RegisterItem, so the queue can move on to its next item.
            CalveVel.Helpers.Singleton.PermanentSingleton<Queue.ShowQueueController>.Instance.CompletedItem("keyQueueStarterPackPromo");
        }

        private void OnBtnNewsClick()
        {
            ShowOfferNews();
        }

        private void OnChangeOfferState(GE_Offer.OfferChangeState data)
        {
            UpdateStateBtnPromoNews();
        }
        
        private void OnConnectToFBSuccess(GE_Common.ConnectToFacebook data)
        {
            UpdateStateBtnPromoNews();
        }

        private void OnChangeStatePayable(GE_Shop.ChangeStatePayble changeStatePayble)
        {
            UpdateStateBtnPromoNews();
        }

        private void UpdateStateBtnPromoNews()
        {
            var offer = GetCurrentOffer();

            bool isExistAvaliable = _offersController.IsExistAvaliableOffers();
            bool isActive = _offersController.IsExistActiveOffers();
            // Used only in the log line below.
            var setActive = offer != null && isActive && isExistAvaliable;

            // With a news offer, the button shows that offer's timer. A payable user without such
            // an offer still sees the button but without a timer. Otherwise the button is hidden.
            if (offer != null)
            {
                _btnOfferNews.SetTimer(offer.Timer);
                _btnOfferNews.SetActive(false);
                _btnOfferNews.SetActive(true);
            }
            else if(CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.ShopManager>.Instance.IsUserPayable)
                {
                    if (!_btnOfferNews.gameObject.activeSelf)
                    {
                        _btnOfferNews.SetActive(true);
                    }
                    _btnOfferNews.RemoveTimer();
                }
            else
            {
                _btnOfferNews.SetActive(false);
            }

            if (_enableLog) Debug.LogFormat("UpdateStateBtnPromoNews offer {0} active {1}", offer, setActive);

            // Button visibility may have changed, so the map menu repositions its buttons when it
            // exists.
            MapMenuView mmv = CalveVel.Helpers.Singleton.Singleton<Controller.UIController>.Instance.Get<MapMenuView>();

            if (mmv != null)
                mmv.RepositionBtn();
        }

     
        private void AnalyticsLogShowOffer(IOffer offer)
        {
            if (offer == null)
            {
                return;
            }
            // Logs the offer id together with the shop items the offer adds.
            CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogShowOffer(offer.ID, offer.IdAddShopItems);
        }
    }
}
