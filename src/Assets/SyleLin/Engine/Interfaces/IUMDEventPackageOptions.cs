namespace Assets.SyleLin.Engine.Interfaces
{
    /// <summary>
    /// Header values for one event package.
    /// </summary>
    public interface IUMDEventPackageOptions
    {
        /// <summary>
        /// API key issued for receiving server
        /// </summary>
        string AppId { get; }
        /// <summary>
        /// Platform unique identifier
        /// </summary>
        string Platform { get; }
        /// <summary>
        /// Session id
        /// </summary>
        uint SessionId { get; }
        /// <summary>
        /// Unique user hash from string user id using hashing algorithm (md5/sha1/sha2/crc32 etc)
        /// </summary>
        uint UserHash { get; }
        /// <summary>
        /// Unique device hash
        /// </summary>
        uint DeviceHash { get; }
        /// <summary>
        /// event id for sending event
        /// </summary>
        uint EventId { get; }
    }
}
