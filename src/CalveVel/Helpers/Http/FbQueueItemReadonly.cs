/*
 * Immutable request record for a queue of Facebook SDK and HTTP operations. Each constructor fills
 * only the fields that one kind of request uses. A skipped field keeps its default: null for the
 * reference fields, zero for ItemSubType, and the zero value of ActionType and Method. A consumer
 * therefore has to pick which fields to read from ItemType, not assume every field is present.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace CalveVel.Helpers.Http
{
    /// <summary>
    /// The fields are internal and readonly, so they cannot change after construction and are
    /// visible only inside this assembly.
    /// </summary>
    public sealed class FbQueueItem
    {
        internal readonly QueueItemType ItemType;
        internal readonly int ItemSubType;
        internal readonly Action<HttpResult> ResponseCallback;
        internal readonly object ClientRequestObject;
        internal readonly string[] StringParams;
        internal readonly int?[] IntParams;
        internal readonly string[] To;
        internal readonly string[] ExcludeIds;
        internal readonly OGActionType ActionType;
        internal readonly FacebookDelegate<IResult> Callback;
        internal readonly FacebookDelegate<IShareResult> ShareCallback;
        internal readonly List<object> Filters;
        internal readonly HttpMethod Method;
        internal readonly Dictionary<string, string> FormData;
        internal readonly WWWForm WwwFormData;

        /// <summary>
        /// Carries only a response callback and a caller-supplied object; every Facebook-specific
        /// field stays unset.
        /// </summary>
        public FbQueueItem(QueueItemType itemType, Action<HttpResult> responseCallback, object crObject)
        {
            ItemType = itemType;
            ResponseCallback = responseCallback;
            ClientRequestObject = crObject;
        }

        public FbQueueItem(QueueItemType itemType, int itemSubType, string[] stringParams, OGActionType actionType,
            string[] excludeIds,
            string[] to, int?[] intParams, List<object> filters, FacebookDelegate<IResult> callback)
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
        /// Carries an HTTP method with both a string dictionary and a WWWForm body, next to the
        /// subtype, the string parameters and the result callback.
        /// </summary>
        public FbQueueItem(QueueItemType itemType, int itemSubType, string[] stringParams, HttpMethod method,
            Dictionary<string, string> formData,
            WWWForm wwwFormData,
            FacebookDelegate<IResult> callback)
        {
            ItemType = itemType;
            ItemSubType = itemSubType;
            StringParams = stringParams;
            Method = method;
            FormData = formData;
            WwwFormData = wwwFormData;
            Callback = callback;
        }

        public FbQueueItem(QueueItemType itemType, string[] stringParams, int?[] intParams,
            FacebookDelegate<IResult> callback)
        {
            ItemType = itemType;
            StringParams = stringParams;
            IntParams = intParams;
            Callback = callback;
        }

        /// <summary>
        /// The URI array goes into To, the field other overloads use for recipient ids. The
        /// callback goes into ShareCallback, not Callback.
        /// </summary>
        public FbQueueItem(QueueItemType itemType, string[] stringUris, string[] stringParams,
            FacebookDelegate<IShareResult> callback)
        {
            ItemType = itemType;
            To = stringUris;
            StringParams = stringParams;
            ShareCallback = callback;
        }

        public enum QueueItemType
        {
            Init,
            AppRequest,
            Api,
            Pay,
            ShareLink
        }
    }
}
