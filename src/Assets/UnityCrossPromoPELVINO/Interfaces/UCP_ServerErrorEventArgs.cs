using System;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    /// <summary>
    /// A failed cross-promo server request: its type and the error.
    /// </summary>
    public class UCP_ServerErrorEventArgs<T> : EventArgs
    {
        public RequestTypeEnum EventType { get; set; }
        public T SomeObject { get; set; }
    }
}
