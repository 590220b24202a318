using System;

namespace Melteria.AdClient.Consts {
    /// <summary>
    /// The text the native module sent with its callback, e.g. a completed reward video.
    /// </summary>
    public class AdModuleArgs : EventArgs {
        public AdModuleArgs(string message) {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
