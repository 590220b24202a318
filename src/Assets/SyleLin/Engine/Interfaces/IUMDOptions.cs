/*
 * App, device and user identity values plus a serializer; UMDEventSign concatenates several of
 * them, and UMDPackage copies them into each package.
 */
namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDOptions
    {
        bool DebugBuild { get; }
        string AppId { get; }
        string AppVersion { get; }
        string LibVersion { get; }
        string PlatformId { get; }
        string AppsFlyerId { get; }
        uint SessionId { get; set; }
        string UserId { get; }
        string DeviceId { get; }
        uint InstallTime { get; set; }

        IUMDSerializer Serializer { get; }
    }
}
