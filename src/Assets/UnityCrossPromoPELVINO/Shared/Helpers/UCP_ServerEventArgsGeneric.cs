using System;

namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    /// <summary>
    /// A completed cross-promo server request: its type and the answer.
    /// </summary>
    public class UCP_ServerEventArgsGeneric<T> : EventArgs
    {
        public RequestTypeEnum EventType { get; set; }
        public T SomeObject { get; set; }
    }
}
