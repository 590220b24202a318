using System;

namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    /// <summary>
    /// An event the game reports to cross-promo (level started, completed ...), with its data.
    /// </summary>
    public class UCP_AppEventArgsGeneric<T> : EventArgs
    {
        public UCP_ClientAppEventEnum EventType { get; set; }
        public T SomeObject { get; set; }
    }
}
