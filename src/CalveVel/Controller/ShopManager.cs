/*
 * Runs the in-app shop: it loads the shop catalogue from Shop.json into a ShopItemsContainer,
 * refreshes it with live store product data, and takes purchases through to their outcome. A
 * purchase request is packed into a Hashtable that passes through PurchaseManager and comes back
 * to BuyItemCallback, which sends it to ApplyPurchase or RejectPurchase; both read the same keys
 * back out. A paying-user flag is derived from the profile's RealMoneySpent and a stored
 * preference. It is recomputed at Init, on profile change and after purchases, and is reported
 * through GEvents only when it changes. Static helpers split localized price strings into a
 * numeric value and a currency label. LoadShopItems must finish before GetStoreItems, because the
 * store refresh edits CurrentContainer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.GlobalEvents;
using CodeStage.AntiCheat.ObscuredTypes;
using Controller;
using UnityEngine;
using UnityEngine.Purchasing;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Purchase;
using CalveVel.Helpers.Purchase.Store;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;
using CalveVel.Profile;
using Object = UnityEngine.Object;
using BubbleBirds5.Controller.Shop;

namespace CalveVel.Controller
{
    public class ShopManager : PermanentSingleton<ShopManager>
    {
        /// <summary>
        /// Set only from a successful Shop.json load and null until then; the store refresh and
        /// IsActiveScpecialTab both read it.
        /// </summary>
        private ShopItemsContainer _currentContainer;
        /// <summary>
        /// Cached result of UpdateStatePayble, compared against each recomputation so the change
        /// event fires only on a transition.
        /// </summary>
        private bool _isUserPayable;
        /// <summary>
        /// Gates the payable-state debug log; nothing in this class assigns it, so it keeps its
        /// default false.
        /// </summary>
        private bool _enableLog;

        private ClientDataComponent _clientDataComponent;
        

        public bool IsUserPayable { get { return _isUserPayable; } }
        /// <summary>
        /// True when the Offers tab holds at least one item; needs a loaded container, since
        /// _currentContainer is dereferenced directly.
        /// </summary>
        public bool IsActiveScpecialTab { get { int items = _currentContainer.GetItems(ShopItemsContainer.TabShopType.Offers).Count(); return items > 0; } }
        /// <summary>
        /// True once the last level in the current profile's progress is above 6, so level 7 opens
        /// it and level 6 does not.
        /// </summary>
        private bool IsOpenAllPowerUp { get { int lastLevel = BubbleBirds5.Controller.ProfileController.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber; bool isOpen = lastLevel > 6; return isOpen; } }
        /// <summary>
        /// Lazily caches the current profile's ClientData and returns null while there is no
        /// current profile; once a value is cached, it is returned without consulting the profile
        /// again.
        /// </summary>
        private ClientDataComponent ClientDataComponent { get
        {
            if (_clientDataComponent == null)
            {
                _clientDataComponent = BubbleBirds5.Controller.ProfileController.Instance.Current == null ? null : BubbleBirds5.Controller.ProfileController.Instance.Current.ClientData;
            }
            return _clientDataComponent;
        }
        }

        /// <summary>
        /// Editor context-menu action that logs the parsed value and currency for a set of sample
        /// price strings; the first sample is overwritten before it is logged.
        /// </summary>
        [ContextMenu("TestCost")]
        public void TestCost()
        {
            string ex = "0.99 $";
            ex = "49,99\u00A0грн.";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "1,999.00";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "¥120";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "R$ 16,90";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "¥30.00";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "R$ 16,90 ";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "$3.500";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "129,00 Kč ";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "EGP94.99";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "$14.900,00";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "Rp 75ribu";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "฿179.00";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "109.000đ";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "26.99 грн.";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "1.99.грн.";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
            ex = "1\u00A0490,00\u00A0₽";
            Debug.LogFormat("Parse {0}: {1} {2}", ex, ParsePriceValue(ex), ParseCurrency(ex));
       }

        /// <summary>
        /// Turns a localized price into a float by keeping only digits and separators and changing
        /// commas to dots. The last non-empty dot segment counts as cents only when it has fewer
        /// than three digits. For example, "1,999.00" becomes "1.999.00", "00" is cents, and the
        /// result is 1999; "$3.500" keeps "500" as thousands and gives 3500. Returns 0 when nothing
        /// is left to parse, and -1 after logging when parsing fails.
        /// </summary>
        private static float ParsePriceValue(string priceString)
        {
            //Leave only digits and simbol separators
            string value = Regex.Replace(priceString, @"[^0-9.,]", string.Empty);
            //Replace comma on dot
            value = value.Replace(',', '.');
            //If there is a separator - 2 variants: thousand separator or separator for cents
            if (value.Contains("."))
            {
                string[] values = value.Split('.');
                string lastValue = string.Empty;
                if (values.Length > 1)
                {
                    int index = 0;
                    lastValue = values[values.Length-1 - index];
                    // Walks back past empty segments left by trailing dots; for "1.99.." the
                    // segments are 1, 99, empty and empty, and it stops on 99 with index 2.
                    for (; index < values.Length-1 && string.IsNullOrEmpty(lastValue); index++, lastValue = values[values.Length - 1 - index])
                    {
                        
                    }
                    // Reaching the first segment means only the leading number is non-empty, so
                    // there is no fractional part; "5.." ends here and parses as 5.
                    if (index == values.Length - 1)
                    {
                        lastValue = string.Empty;
                    }
                    // A tail of up to two digits is taken as cents and cut off along with
                    // everything after it, which leaves "1" from "1.99..".
                    if (lastValue.Length < 3)
                    {
                        value = value.Substring(0, value.LastIndexOf(string.Format(".{0}", lastValue), StringComparison.Ordinal));
                    }
                }
                // All remaining dots are thousands separators, so removing them joins the integer
                // part, for example "1.999" into "1999", before the cents are reattached.
                value = value.Replace(".", string.Empty);
                if (!string.IsNullOrEmpty(lastValue) &&lastValue.Length < 3)
                {
                    value = string.Format("{0}.{1}", value, lastValue);
                }
            }
            //Параметр NumberStyles необходим из-за того что по умолчанию parse не умеет разбирать на опции кастомный сепаратор
            float result = 0;
            // Parsing is skipped for an empty string, which leaves result at 0.
            if (!string.IsNullOrEmpty(value) && !float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                Debug.LogException(new Exception(string.Format("Unable to parse {0} with provider: InvariantCulture", priceString)));
                return -1;
            }

            return result;
        }

        /// <summary>
        /// Public wrapper over ParsePriceValue, so it returns the same 0 and -1 results for empty
        /// and unparseable input.
        /// </summary>
        public static float ParseCost(string strCost)
        {
            var cost = ParsePriceValue(strCost);

            return cost;
        }

        /// <summary>
        /// Builds a currency label by appending each character that is not a digit, dot or comma to
        /// the prefix "USD", after removing Unicode separator characters. For example, "R$ 16,90"
        /// yields "USDR$" and "EGP94.99" yields "USDEGP"; null or empty input returns just "USD".
        /// </summary>
        public static string ParseCurrency(string strCost)
        {
            string strType = "USD";

            if (!string.IsNullOrEmpty(strCost))
            {
                List<char> numbers = new List<char>
                                          {
                                              '0',
                                              '1',
                                              '2',
                                              '3',
                                              '4',
                                              '5',
                                              '6',
                                              '7',
                                              '8',
                                              '9',
                                              '.',
                                              ','
                                          };

                // To remove whitespace as it creates issue in identifying currency in one particular locale (Austria)
                try
                {
                    // \p{Z} also matches the non-breaking spaces that some prices contain, which
                    // would otherwise be appended to the label.
                    strCost = Regex.Replace(strCost, @"\p{Z}", string.Empty);
                }
                catch {}

                foreach(char c in strCost)
                {
                    if(!numbers.Contains(c))
                    {
                        strType = string.Format("{0}{1}", strType, c);
                    }
                }
            }

            return strType;
        }

        /// <summary>
        /// Computes the initial payable state, then subscribes so that later profile switches
        /// recompute it; if no profile exists yet, the first check returns early.
        /// </summary>
        public override void Init()
        {
            base.Init();
            UpdateStatePayble();
            BubbleBirds5.Controller.ProfileController.Instance.ProfileChanged += OnProfileChanged;
        }

        /// <summary>
        /// Every assignment reports ChangeShopItemContainer with the new container, so listeners
        /// hear about each newly loaded catalogue.
        /// </summary>
        public ShopItemsContainer CurrentContainer
        {
            get { return _currentContainer; }
            private set
            {
                 _currentContainer = value;
                BubbleBirds5.GlobalEvents.GE_Shop.ChangeShopItemContainer cse = new BubbleBirds5.GlobalEvents.GE_Shop.ChangeShopItemContainer();
                cse.container = _currentContainer;
                GEvents.Report(cse);
            }
        }

        /// <summary>
        /// Packs the item, callback, tag and purchase details into a Hashtable that goes through
        /// the store and is read back by key in ApplyPurchase and RejectPurchase. The attempt is
        /// logged to analytics before anything is bought. With UseFakePurchase, the store is
        /// skipped and a successful, validated response is applied at once.
        /// </summary>
        public void TryPurshase(IShopItem shopItem, Action<IShopItem, ShopResult, IStoreResponse, object> callback, object tagObj = null)
        {
            var requestObject = new Hashtable { { "item", shopItem }, { "callback", callback }, { "tag",tagObj}, { "purchaseType", "normal" } };
            var param = tagObj as ShopViewController.PurchaseParametres;
            int addCoins = 0;
            // Only currency rewards contribute a coin amount; any other reward is logged and
            // carried with addCoins set to 0.
            CurrencyReward currencyReward = shopItem.Reward as CurrencyReward;
            if (currencyReward != null)
            {
                addCoins = currencyReward.AnalyticAmountBought;
            }
            // purchasePlace is added only when the tag is a PurchaseParametres; otherwise
            // RejectPurchase reads the missing key as null.
            if (param != null)
            {
                requestObject.Add("purchasePlace", param.placeForPurchase);
            }

            requestObject.Add("addCoins", addCoins);
            AnalyticsController.Instance.TryLogPurchaseItem(shopItem, param == null ? string.Empty : param.placeForPurchase, addCoins);
            if (BuildDataSettings.Get.UseFakePurchase)
            {
                var fakeResponse = new UIAPResponse(StoreRequestStatus.Success, StoreRequestType.BuyItem, null);
                fakeResponse.SetValidationStatus(StoreValidationType.Validated);
                ApplyPurchase(fakeResponse, requestObject);
            }
            else
            {
                PurchaseManager.Instance.BuyItemById(shopItem.GetSKU(), BuyItemCallback, requestObject);
            }
        }

        /// <summary>
        /// The caller's callback travels as the request object and is recovered by
        /// LoadShopItemsResponseCallback.
        /// </summary>
        public void LoadShopItems(Action<ShopItemsContainer> callback)
        {
            XSFHttpManager.Instance.GetFileAsString("Shop.json", LoadShopItemsResponseCallback, callback);
        }

        /// <summary>
        /// Initializes the store with the SKUs from the given container, then fetches product data.
        /// If initialization fails, a synthetic error response is passed on so the callback still
        /// runs. GetAllItemsCallback edits CurrentContainer, not the argument.
        /// </summary>
        public void GetStoreItems(ShopItemsContainer container, Action<ShopItemsContainer> callback)
        {
            
            var idArray = container.GetAllItems().Select(shopItem => shopItem.GetSKU()).ToList();
            PurchaseManager.Instance.InitPurchaseManager(idArray.ToArray(), result =>
                {
                    if (result)
                    {
                        PurchaseManager.Instance.GetAllItems(GetAllItemsCallback, callback);
                    }
                    else
                    {
                        GetAllItemsCallback(new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.GetItems, null, null, string.Empty), callback);   
                    }
                }
            );
        }


        /// <summary>
        /// A purchase is applied only when the store reports success and the receipt is validated;
        /// success without validation is rejected like any other error.
        /// </summary>
        private void BuyItemCallback(IStoreResponse storeResponse, object requestObject)
        {
            if (storeResponse.GetStatus() == StoreRequestStatus.Success && storeResponse.GetValidationStatus() == StoreValidationType.Validated)
            {
                ApplyPurchase(storeResponse, requestObject);
            }
            else
            {
                RejectPurchase(storeResponse, requestObject);
            }
        }

        /// <summary>
        /// Adds the item's Cost to the stored total_money, counts one more hard purchase, and adds
        /// CostDollars to RealMoneySpent before it invokes the caller and reports RealPurchaseItem.
        /// </summary>
        private void ApplyPurchase(IStoreResponse result, object requestObject)
        {
            var requestObjectData = requestObject as Hashtable;
            if (requestObjectData != null)
            {
                var shopItem = requestObjectData["item"] as IShopItem;
                var onEndedPurchase = requestObjectData["callback"] as Action<IShopItem, ShopResult, IStoreResponse, object>;
                var total_money = ObscuredPrefs.GetFloat("total_money", 0);
                if (shopItem != null)
                {
                    ObscuredPrefs.SetFloat("total_money", total_money + shopItem.ShopItemInfo.Cost);

                    int total_hard_purchases = ObscuredPrefs.GetInt("total_hard_purchases", 0);
                    ObscuredPrefs.SetInt("total_hard_purchases", total_hard_purchases + 1);

                    BubbleBirds5.Controller.ProfileController.Instance.Current.ClientData.RealMoneySpent += shopItem.ShopItemInfo.CostDollars;

                    if (onEndedPurchase != null)
                    {
                        onEndedPurchase(shopItem, new ShopResult(), result, requestObjectData["tag"]);
                    }

                    BubbleBirds5.GlobalEvents.GE_Shop.RealPurchaseItem rpi = new BubbleBirds5.GlobalEvents.GE_Shop.RealPurchaseItem();
                    rpi.item = shopItem;
                    GEvents.Report(rpi);
                }
            }
            
            // These run even when the request object is not a Hashtable; because RealMoneySpent
            // was just raised, a priced purchase makes the user payable here.
            UpdateStatePayble();
           
            AdditionalRewardAfterPurchase();
        }

        /// <summary>
        /// Sets the stored flag and overwrites RealMoneySpent with 1 or 0, replacing any
        /// accumulated amount; requires a current profile, because ClientDataComponent is
        /// dereferenced.
        /// </summary>
        public void SetPayble(bool val)
        {
            ObscuredPrefs.SetBool("IsUserPayable", val);
            ClientDataComponent.RealMoneySpent = val ? 1f : 0f;
            UpdateStatePayble();
        }

        /// <summary>
        /// A user counts as payable when RealMoneySpent is above 0 or the stored IsUserPayable flag
        /// is true; spending 0 with the flag set still gives true. The event fires only when the
        /// result differs from the cached value.
        /// </summary>
        private void UpdateStatePayble()
        {
            // Without client data, the cached state is left unchanged.
            if (ClientDataComponent == null)
            {
                return;
            }
            
            bool isPayble = ClientDataComponent != null ? ClientDataComponent.RealMoneySpent > 0f : false;
            bool isUserPayable = ObscuredPrefs.HasKey("IsUserPayable") && ObscuredPrefs.GetBool("IsUserPayable");
            bool changeState = isPayble || isUserPayable;
            if (changeState != _isUserPayable)
            {
                _isUserPayable = changeState;
                BubbleBirds5.GlobalEvents.GE_Shop.ChangeStatePayble cse = new BubbleBirds5.GlobalEvents.GE_Shop.ChangeStatePayble();
                cse.isPayble = _isUserPayable;
                GEvents.Report(cse);
            }
            if (_enableLog)
            {
                Debug.LogFormat("User is payble: {0}", _isUserPayable);
            }
        }

        private void OnProfileChanged(BubbleBirds5.Model.Profile.Profile profile)
        {
            UpdateStatePayble();
        }

        /// <summary>
        /// Reports the failure to the caller first, marking it UserCancelled only when the error
        /// message equals the name of PurchaseFailureReason.UserCancelled. Analytics are logged
        /// later, once the network check answers, together with whether the network was available.
        /// </summary>
        private void RejectPurchase(IStoreResponse result, object requestObject)
        {
            var requestObjectData = requestObject as Hashtable;
            if (requestObjectData != null)
            {
                var shopItem = requestObjectData["item"] as IShopItem;
                var onEndedPurchase = requestObjectData["callback"] as Action<IShopItem, ShopResult, IStoreResponse, object>;

                string purchasePlace = requestObjectData["purchasePlace"] as string;
                // addCoins was stored boxed as an int, so the as-cast recovers it and a missing
                // entry becomes 0.
                int? val = requestObjectData["addCoins"] as int?;
                int addCoins = (val == null) ? 0 : (int)val;
                if (onEndedPurchase != null)
                {
                    bool isUserCancel = result.GetErrorMessage() == PurchaseFailureReason.UserCancelled.ToString();
                    onEndedPurchase(shopItem, new ShopResult(new ShopException(isUserCancel ? ShopExceptionType.UserCancelled : ShopExceptionType.Unknown)), result, requestObjectData["tag"]);
                }
                XSFNetworkManager.Instance.CheckNetworkState((isAwailable, foo) =>
                {
					AnalyticsController.Instance.LogPurchaseFailure(shopItem, purchasePlace, addCoins, result, isAwailable);
                }
                );
                
            }
           
        }

        /// <summary>
        /// Refreshes each purchasable product in CurrentContainer from store data and removes the
        /// products the store marks unavailable. The container event and the callback fire on every
        /// outcome, so after an error listeners receive the catalogue unchanged.
        /// </summary>
        private void GetAllItemsCallback(IStoreResponse result, object requestObject)
        {
            var responseObject = requestObject as Action<ShopItemsContainer>;
            if (result.GetStatus() == StoreRequestStatus.Success)
            {
                foreach (var apiProduct in result.GetItems())
                {
                    if (apiProduct.AvailableToPurchase)
                    {
                        var shopItem = ShopItemInfo.Create(apiProduct);
                        if (shopItem != null)
                        {
                            CurrentContainer.RefreshShopItem(shopItem.ID, shopItem);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(apiProduct.ID))
                        {
                            CurrentContainer.RemoveShopItem(apiProduct.ID);
                            Debug.LogErrorFormat("Unacceptable {0} sku", apiProduct.ID);
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarningFormat("Shop Manager GetAllItemsCallback http error - {0}", result.GetErrorMessage());
            }
            BubbleBirds5.GlobalEvents.GE_Shop.ChangeShopItemContainer cse = new BubbleBirds5.GlobalEvents.GE_Shop.ChangeShopItemContainer();
            cse.container = CurrentContainer;
            GEvents.Report(cse);
            if (responseObject != null) { responseObject(CurrentContainer); }
        }

        /// <summary>
        /// On failure the exception is logged and the callback still receives CurrentContainer,
        /// which holds the previous catalogue, or null if none has loaded.
        /// </summary>
        private void LoadShopItemsResponseCallback(HttpResult httpResult)
        {
            var onCallback = httpResult.ClientRequestObject as Action<ShopItemsContainer>;
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                var container = ShopItemsContainer.Create(httpResult.ResponseString);
               
                CurrentContainer = container;
            }
            else
            {
                Debug.LogException(httpResult.ResponseException);
            }

            if (onCallback != null) { onCallback(CurrentContainer); }
        }

        /// <summary>
        /// Reports an HTTP save result to an Action&lt;bool&gt; carried as the request object: true
        /// on OK, false after logging the exception.
        /// </summary>
        private void SaveShopItemsResponseCallback(HttpResult httpResult)
        {
            Action<bool> onCallback = httpResult.ClientRequestObject as Action<bool>;

            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                if (onCallback != null) { onCallback(true); }
            }
            else
            {
                Debug.LogException(httpResult.ResponseException);
                if (onCallback != null) { onCallback(false); }
            }
        }

        private void PurchasedSuccess(IShopItem shopItem)
        {
           
        }

        private void PurchasedFailed(ShopItemBase shopItem)
        {
            
        }

        /// <summary>
        /// Grants PermanentNoAds after an applied purchase unless it is already owned, applying
        /// only the reward logic.
        /// </summary>
        private void AdditionalRewardAfterPurchase()
        {
            if (!PermanentController.Instance.IsPurchase(TypeReward.PermanentNoAds))
                RewardApplyController.Instance.ApplyReward(TypeReward.PermanentNoAds, 1, new InfoApplyReward { CurrentMode = InfoApplyReward.ApplyMode.LogicOnly });
        }
    }
}
