/*
 * Read-only values common to an event package: app and platform ids, schema id, a long timestamp,
 * app version, user and device ids, and a test flag.
 */
namespace Assets.SyleLin.Engine.Interfaces
{
    /// <summary>
    /// Event package base parameters
    /// </summary>
    public interface IUMDEventPackageBaseParameters
    {
        string AppId { get; }

        string PlatformId { get; }

        int SchemaId { get; }

        long Timestamp { get; }

        string AppVersion { get; }

        string UserId { get; }

        string DeviceId { get; }

        bool Test { get; }
    }
}
