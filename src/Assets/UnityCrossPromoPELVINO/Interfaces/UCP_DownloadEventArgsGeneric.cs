using System;
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    /// <summary>
    /// A download step of cross-promo content finished: which one, and what it produced.
    /// </summary>
    public class UCP_DownloadEventArgsGeneric<T> : EventArgs
    {
        public DownloadEventTypeEnum EventType { get; set; }
        public T SomeObject { get; set; }
    }
}
