/*
 * Holds the string keys used for event parameters, so code that builds event data can share one
 * spelling of each key.
 */
namespace Assets.SyleLin.Engine.Const
{
    /// <summary>
    /// Apart from EventType, each key has a matching property on IUMDEventPackageBaseParameters.
    /// </summary>
    public static class UMDEventParametersNames
    {
        public const string EventType = "event_type";
        public const string SchemaId = "schema_id";
        public const string Timestamp = "timestamp";
        public const string AppId = "app_id";
        public const string Version = "version";
        public const string Platform = "platform";
        public const string UserId = "user_id";
        public const string DeviceId = "device_id";
        public const string Test = "test";
    }
}
