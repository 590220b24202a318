using System;

namespace Melteria.AdClient.Consts {
    /// <summary>
    /// One log line from the ad client.
    /// </summary>
    public class AdMessageReceivedArgs : EventArgs {
        public AdMessageReceivedArgs(string message) {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
