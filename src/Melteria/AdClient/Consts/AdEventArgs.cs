using System;

namespace Melteria.AdClient.Consts {
    /// <summary>
    /// One ad event from the native side: what happened, to which ad type, on which network.
    /// </summary>
    public class AdEventArgs : EventArgs {
        public AdEventArgs(AdEventType adEventType, AdType adType, string netId) {
            AdEventType = adEventType;
            AdType = adType;
            NetId = netId;
        }

        public AdEventType AdEventType { get; private set; }

        public AdType AdType { get; private set; }

        public string NetId { get; private set; }
    }
}
