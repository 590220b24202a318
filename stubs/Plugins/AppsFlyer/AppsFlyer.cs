// Stand-in for the AppsFlyer SDK's AppsFlyer class: logs the ids, events and receipts it is given; sends nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    private static readonly string AppsFlyerId = Guid.NewGuid().ToString("N");

    public static void setAppID(string appID)
    {
        Debug.LogFormat("[AppsFlyer stand-in] setAppID({0})", appID);
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.LogFormat("[AppsFlyer stand-in] init(callbacks: {0})", callbackObject);
    }

    public static void setDeviceTrackingDisabled(bool state)
    {
        Debug.LogFormat("[AppsFlyer stand-in] setDeviceTrackingDisabled({0})", state);
    }

    public static void setCustomerUserID(string id)
    {
        Debug.LogFormat("[AppsFlyer stand-in] setCustomerUserID({0})", id);
    }

    /// <summary>
    /// One id for the run, made when the class is first used.
    /// </summary>
    public static string getAppsFlyerId()
    {
        return AppsFlyerId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.LogFormat("[AppsFlyer stand-in] trackRichEvent({0}, {1})", eventName, Describe(eventValues));
    }

    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency,
        Dictionary<string, string> extraParams)
    {
        // Only logs: no validation result is ever passed back to the object named in
        // createValidateInAppListener, whereas the SDK calls back its success or failure method.
        Debug.LogFormat("[AppsFlyer stand-in] validateReceipt({0} {1}, {2})", price, currency, Describe(extraParams));
    }

    public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
    {
        Debug.LogFormat("[AppsFlyer stand-in] createValidateInAppListener({0})", aObject);
    }

    private static string Describe(Dictionary<string, string> values)
    {
        return values == null ? "null" : string.Join(", ", values.Select(pair => pair.Key + "=" + pair.Value).ToArray());
    }
}
