/*
 * Contract for one dashboard event: session, time, type, id and signature values, a parameter list
 * with key lookup, and settable Json and Length byte buffers beside UpdateJson.
 */
using Assets.SyleLin.Infrastructure;
using System.Collections.Generic;

namespace Assets.SyleLin.Engine.Interfaces
{
    /// <summary>
    /// Represent an event addition to the media dashboard.
    /// </summary>
    public interface IUMDEvent
    {
        string SessionId { get; }
        uint EventTime { get; }
        string EventType { get; }
        string EventId { get; }
        string Signature { get; }
        List<UMDEventParameter> Parameters { get; }
        byte[] Json { get; set; }
        byte[] Length { get; set; }

        bool ContainsKey(string key);
        object GetValue(string key);
        void UpdateJson();
    }
}
