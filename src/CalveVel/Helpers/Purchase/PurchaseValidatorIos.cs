/*
 * Checks an iOS store purchase by sending the receipt's Payload in a hand-built JSON request and
 * reports the result through the callback given to Init. Validate starts a first attempt, and
 * XsfValidationCallback reads the reply's rc code. A failed reply or a transport error goes to
 * ProcessErrorResponse, which retries once with a Sandbox environment field before giving up. The
 * field _isSandboxPurchase carries that attempt state between these calls. Each outcome reaches
 * the caller through InvokeCallbacks.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Purchase.Store;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Helpers.Purchase
{
    public class PurchaseValidatorIos : IPurchaseValidator
    {
        /// <summary>
        /// Receives the product and its final status; set by Init.
        /// </summary>
        private Action<Product, StoreValidationType> _storedCallback;
        /// <summary>
        /// Marks whether the current attempt is the second, sandbox one. Validate resets it to
        /// false, and ProcessErrorResponse sets it to true before retrying.
        /// </summary>
        private bool _isSandboxPurchase = false;
        private bool _enableLog = false;

        public PurchaseValidatorIos()
        {
            //nothing to do.
        }

        public void Init(Action<Product, StoreValidationType> callback)
        {
            _storedCallback = callback;
        }

        public void Validate(Product purchasedProduct)
        {
            _isSandboxPurchase = false;
            ValidateIosPurchase(purchasedProduct, _isSandboxPurchase);
        }

        private void ValidateIosPurchase(Product purchasedProduct, bool isSandbox)
        {
            // Only the Payload string from the parsed receipt is sent. A receipt without a
            // Payload, or with an empty one, ends at once with Undefined and no request is made.
            JSONObject json = JSONObject.Parse(purchasedProduct.receipt);
            string validPurchaseData = json.GetString("Payload");

            if (!string.IsNullOrEmpty(validPurchaseData))
            {
                // {0} and {4} supply literal braces, and {3} adds the environment field only on
                // the sandbox attempt. With isSandbox false the text ends in "version":"2.0"}}
                // with no environment field.
                string strEvent = string.Format("{0}\"bbirdsv\":{0}\"platform\":\"ios\",\"purchase\":\"{1}\",\"device_id\":\"{2}\",\"version\":\"2.0\"{3}{4}{4}", "{", validPurchaseData, UIDUtility.GetDeviceID(), (isSandbox ? ",\"environment\": \"Sandbox\"" : string.Empty), "}");

                if (_enableLog)
                {
                    Debug.Log("event=" + strEvent);
                }

                // The product is passed as the client request object so XsfValidationCallback can
                // get it back from the HttpResult.
                PermanentSingleton<XSFHttpManager>.Instance.ValidatePurchase(strEvent, XsfValidationCallback, purchasedProduct);
            }
            else
            {
                InvokeCallbacks(purchasedProduct, StoreValidationType.Undefined);
            }
        }

        private void XsfValidationCallback(HttpResult result)
        {
            Product product = (Product)result.ClientRequestObject;
            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                JSONObject response = JSONObject.Parse(result.ResponseString);

                int rc;
                int.TryParse(response["rc"].ToString(), out rc);
                // Only rc 0 counts as validated; any other code takes the retry-or-fail path.
                if (rc == 0)
                {
                    if (_enableLog)
                    {
                        Debug.LogFormat("ShopManager.WaitResponse, is sandbox {0}, {1}", _isSandboxPurchase, result.ResponseString);
                    }

                    InvokeCallbacks(product, StoreValidationType.Validated);
                }
                else
                {
                    ProcessErrorResponse(product, result.ResponseString);
                }
            }
            else
            {
                // A transport failure takes the same path as a rejected reply, with the exception
                // message as the logged response.
                ProcessErrorResponse(product, result.ResponseException.Message);
            }
        }

        private void ProcessErrorResponse(Product purchasedProduct, string response)
        {
            if (_enableLog)
            {
                Debug.LogFormat("ShopManager.WaitResponse, is sandbox {0}, {1}", _isSandboxPurchase, response);
            }

            // The first failure resends the same receipt with the Sandbox field, and a failure on
            // that attempt reports NotValidated. Example: the first attempt is rejected and the
            // sandbox attempt returns rc 0, so the product ends Validated.
            if (!_isSandboxPurchase)
            {
                _isSandboxPurchase = true;
                ValidateIosPurchase(purchasedProduct, _isSandboxPurchase);
            }
            else
            {
                Debug.LogErrorFormat("Purchase validation failed: {0}", response);
                InvokeCallbacks(purchasedProduct, StoreValidationType.NotValidated);
            }
        }

        private void ValidateViaApsFlyer(Product purchasedProduct)
        {
        }

        /// <summary>
        /// Every outcome passes through here. If Init was never called, the stored callback is null
        /// and the result is dropped.
        /// </summary>
        private void InvokeCallbacks(Product purchasedProduct, StoreValidationType validationStatus)
        {
            ValidateViaApsFlyer(purchasedProduct);
            if (_storedCallback != null)
            {
                _storedCallback.Invoke(purchasedProduct, validationStatus);
            }
        }
    }
}
