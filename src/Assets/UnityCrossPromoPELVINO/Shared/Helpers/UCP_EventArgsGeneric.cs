using System;

namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    /// <summary>
    /// A cross-promo event for the game: what happened, and the object it concerns.
    /// </summary>
    public class UCP_EventArgsGeneric<T> : EventArgs
    {
        public UCP_EventEnum EventType { get; set; }
        public T SomeObject { get; set; }
    }
}
