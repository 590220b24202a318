/*
 * Checks Google Play purchases with a remote server and reports the outcome to the callback given
 * in Init. Validate extracts the signature and signed data from the Unity receipt and sends them,
 * with the device id, through XSFHttpManager. XsfValidationCallback turns the reply into Validated
 * or NotValidated, and a receipt with no usable payload ends as Undefined. Every outcome passes
 * through InvokeCallbacks, which also submits the receipt to AppsFlyer before calling back.
 */
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Purchasing;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Purchase.Store;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CalveVel.Helpers.Purchase
{
    public class PurchaseValidatorGP : IPurchaseValidator
    {
        private Action<Product, StoreValidationType> _storedCallback;
        /// <summary>
        /// Payload of the receipt from the latest Validate call; ValidateViaApsFlyer reads it
        /// later.
        /// </summary>
        private JSONObject _payloadObject;
        private bool _enableLog;

        #region IPurchaseValidator members
        public PurchaseValidatorGP()
        {
        }

        public void Init(Action<Product, StoreValidationType> callback)
        {
            _storedCallback = callback;
        }

        public void Validate(Product purchasedProduct)
        {
            _payloadObject = GetPayloadObject(purchasedProduct.receipt);

            if (_payloadObject != null)
            {
                // Literal braces are passed in as arguments {0} and {4}, because string.Format
                // would otherwise read them as placeholders. The result nests the fields inside an
                // object under the bbirdsv key.
                string gpReceipt = string.Format(
                @"{0}""bbirdsv"":{0}""platform"":""googleplay"",""signature"":""{1}"",""receipt"":""{2}"",""device_id"":""{3}""{4}{4}",
                @"{", _payloadObject.GetString("signature"), _payloadObject.GetString("json"), UIDUtility.GetDeviceID(),
                 @"}");

                if (_enableLog)
                    Debug.Log("event=" + gpReceipt);

                // The product travels as the request's client object, so the reply can be matched
                // to its purchase.
                PermanentSingleton<XSFHttpManager>.Instance.ValidatePurchase(gpReceipt, XsfValidationCallback,
                    purchasedProduct);
            }
            else
            {
                if (_enableLog)
                    Debug.LogFormat("Validator.Validate _payloadObject is NULL!");

                InvokeCallbacks(purchasedProduct, StoreValidationType.Undefined);
            }
        }
        #endregion

        #region Private members
        private void XsfValidationCallback(HttpResult result)
        {
            Product product = (Product)result.ClientRequestObject;

            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                JSONObject resultObj = JSONObject.Parse(result.ResponseString);

                int returnCode;
                // The server's rc field decides the outcome: zero means accepted, any other parsed
                // value counts as a rejection.
                int.TryParse(resultObj["rc"].ToString(), out returnCode);

                if (returnCode == 0)
                {
                    InvokeCallbacks(product, StoreValidationType.Validated);
                }
                else
                {
                    ProcessErrorResponse(product, result.ResponseString);
                }
            }
            else
            {
                // A transport failure is reported as NotValidated, the same as a rejected receipt.
                ProcessErrorResponse(product, result.ResponseException.Message);
            }
        }

        private void ProcessErrorResponse(Product purchasedProduct, string response)
        {
            if (_enableLog)
                Debug.LogErrorFormat("Purchase validation failed: {0}", response);

            InvokeCallbacks(purchasedProduct, StoreValidationType.NotValidated);
        }

        private void ValidateViaApsFlyer(Product purchasedProduct)
        {
            if (_payloadObject != null)
            {
                var extraParam = new Dictionary<string, string>
                {
                    {"af_content_type", purchasedProduct.definition.id}
                };

                // Unescapes the signed data. Each sequence of three backslashes and a quote is
                // parked under a marker, every remaining backslash is removed, and the marker
                // comes back as backslash-quote, so only those quotes stay escaped.
                var json = _payloadObject.GetString("json");
                json = json.Replace("\\\\\\\"", "MyRSymbol1");
                json = json.Replace("\\", string.Empty);
                json = json.Replace("MyRSymbol1", "\\\"");

                // Currency falls back to USD when the store gives none. The price uses invariant
                // culture, so its decimal separator is always a dot.
                AppsFlyer.validateReceipt(
                                            "YOUR_GOOGLE_PLAY_PUBLIC_KEY",
                                            JSONObject.Parse(json).ToString(), _payloadObject.GetString("signature"), 
                                            purchasedProduct.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture),
                                            (!String.IsNullOrEmpty(purchasedProduct.metadata.isoCurrencyCode) ? purchasedProduct.metadata.isoCurrencyCode : "USD"),
                                            extraParam
                                        );

                AppsFlyer.createValidateInAppListener ("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
            }
            else
            {
                if (_enableLog)
                    Debug.LogFormat("Validator.ValidateViaApsFlyer _payloadObject is NULL");
            }
        }

        private JSONObject GetPayloadObject(String rawText)
        {
            try
            {
                if (!string.IsNullOrEmpty(rawText))
                {
                    var receiptText = rawText;
                    // Anything after the last closing brace is cut off before parsing, for example
                    // a trailing newline.
                    if (!receiptText.EndsWith(@"}"))
                    {
                        receiptText = receiptText.Substring(0, receiptText.LastIndexOf("}", StringComparison.Ordinal) + 1);
                    }
                    var jsonObject = JSONObject.Parse(receiptText);

                    if (jsonObject.ContainsKey("Payload"))
                    {
                        var strPayload = jsonObject.GetString("Payload");
                        // Longer backslash runs are replaced first so the shorter patterns cannot
                        // split them. Seven backslashes become three, three become one, an escaped
                        // slash becomes a plain slash, and any other backslash is dropped.
                        strPayload = strPayload.Replace(@"\\\\\\\", "MyRSymbol1");
                        strPayload = strPayload.Replace(@"\\\", "MyRSymbol2");
                        strPayload = strPayload.Replace(@"\\/", "/");
                        strPayload = strPayload.Replace(@"\", string.Empty);
                        strPayload = strPayload.Replace("MyRSymbol1", @"\\\");
                        strPayload = strPayload.Replace("MyRSymbol2", @"\");

                        return JSONObject.Parse(strPayload);
                    }
                    else
                    {
                        Debug.LogErrorFormat("UNABLE to parse Payload from {0}", rawText);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while parsing yields null, which Validate reports as Undefined.
                if (_enableLog)
                    Debug.LogFormat("Validator.GetPayloadObject exception = {0}", e.Message);
            }

            return null;
        }

        /// <summary>
        /// The AppsFlyer submission runs for every outcome, before the stored callback.
        /// </summary>
        private void InvokeCallbacks(Product purchasedProduct, StoreValidationType validationStatus)
        {
            ValidateViaApsFlyer(purchasedProduct);

            if (_storedCallback != null)
            {
                _storedCallback.Invoke(purchasedProduct, validationStatus);
            }
        }
        #endregion
    }
}
