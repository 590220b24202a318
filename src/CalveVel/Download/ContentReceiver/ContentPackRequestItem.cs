/*
 * Immutable pair of a completion callback and a caller-supplied object; the callback's second
 * parameter is of the same type as Data.
 */
using System;
using CalveVel.Download.Model;

namespace CalveVel.Download.ContentReceiver
{
    public sealed class ContentPackRequestItem
    {
        // Fields
        public readonly Action<IContentProcessResult, object> CallBack;
        public readonly object Data;

        // Constructors
        public ContentPackRequestItem(Action<IContentProcessResult, object> callBack, object data)
        {
            CallBack = callBack;
            Data = data;
        }
    }
}
