namespace Melteria.Gdpr {
    /// <summary>
    /// What the module needs to ask the server: the device, the server address and the timeout in
    /// seconds; IsForcePopup shows the popup even when consent is already known.
    /// </summary>
    public class GdprInitData : IGdprRequstsHandlerConfig {
        public GdprInitData(string deviceId, string serverUrl, bool isDebug, int timeout, bool isForcePopup) {
            DeviceId = deviceId;
            ServerUrl = serverUrl;
            IsDebug = isDebug;
            Timeout = timeout;
            IsForcePopup = isForcePopup;
        }

        public string DeviceId { get; private set; }
        public string ServerUrl { get; private set; }
        public int Timeout { get; private set; }
        public bool IsDebug { get; private set; }
        public bool IsForcePopup { get; private set; }
    }
}
