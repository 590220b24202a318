/*
 * Holds one queued Facebook SDK operation: what kind it is, the inputs that kind needs and where
 * its result goes. Each of the five constructors fills only the fields of one call shape and
 * leaves the rest null or zero, so a consumer must read the fields that match ItemType and
 * ItemSubType. Results can go to one of three callback fields: an Action<HttpResult>, a
 * FacebookDelegate<IResult> or a FacebookDelegate<IShareResult>, depending on the constructor
 * used.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace CalveVel.Helpers.Http
{
    public class FBQueueItem
    {
        internal QueueItemType ItemType;

        internal int ItemSubType;

        internal Action<HttpResult> ResponseCallback;

        internal object ClientRequestObject;

        internal string[] StringParams;

        internal string[] To;

        internal string[] ExcludeIds;

        internal OGActionType ActionType;

        internal int?[] IntParams;

        internal FacebookDelegate<IResult> Callback;

        internal FacebookDelegate<IShareResult> ShareCallback;

        internal List<object> Filters;

        internal HttpMethod Method;

        internal Dictionary<string, string> FormData;

        internal UnityEngine.WWWForm WWWFormData;

        public enum QueueItemType
        {
            Init,

            AppRequest,

            API,

            Pay,

            AppToken,

            ShareLink
        }

        /// <summary>
        /// Sets only the kind, the HttpResult callback and the request object; ItemSubType stays 0
        /// and every parameter and SDK callback field stays null.
        /// </summary>
        public FBQueueItem(QueueItemType itemType, Action<HttpResult> responseCallback, object crObject)
        {
            ItemType = itemType;
            ResponseCallback = responseCallback;
            ClientRequestObject = crObject;
        }

        /// <summary>
        /// Request-style shape; Method, FormData, WWWFormData and both other callbacks stay unset.
        /// </summary>
        public FBQueueItem(QueueItemType itemType, int itemSubType, string[] stringParams, OGActionType actionType, string[] excludeIds, string[] to, int?[] intParams, List<object> filters, FacebookDelegate<IResult> callback)
        {
            ItemType = itemType;
            ItemSubType = itemSubType;
            StringParams = stringParams;
            ActionType = actionType;
            ExcludeIds = excludeIds;
            To = to;
            IntParams = intParams;
            Filters = filters;
            Callback = callback;
        }

        /// <summary>
        /// Carries form data both as a dictionary and as a WWWForm; To, ExcludeIds, ActionType,
        /// IntParams and Filters stay at their defaults.
        /// </summary>
        public FBQueueItem(QueueItemType itemType, int itemSubType, string[] stringParams, HttpMethod method, Dictionary<string,string> formData, UnityEngine.WWWForm wwwFormData, FacebookDelegate<IResult> callback)
        {
            ItemType = itemType;
            ItemSubType = itemSubType;
            StringParams = stringParams;
            Method = method;
            FormData = formData;
            WWWFormData = wwwFormData;
            Callback = callback;
        }

        /// <summary>
        /// ItemSubType is not set here, so it stays 0 for items built this way.
        /// </summary>
        public FBQueueItem(QueueItemType itemType, string[] stringParams, int?[] intParams, FacebookDelegate<IResult> callback)
        {
            ItemType = itemType;
            StringParams = stringParams;
            IntParams = intParams;
            Callback = callback;
        }

        /// <summary>
        /// The stringUris argument is stored in the To field, and only ShareCallback is set, so
        /// Callback is null for this shape.
        /// </summary>
        public FBQueueItem(QueueItemType itemType, string[] stringUris, string[] stringParams, FacebookDelegate<IShareResult> callback)
        {
            ItemType = itemType;
            To = stringUris;
            StringParams = stringParams;
            ShareCallback = callback;
        }
    }
}
