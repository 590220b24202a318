/*
 * Shape of one event package: fixed identifiers (app, platform, event, session, user and device
 * hashes) plus a parameter dictionary. Checksum, RepeatNum and Sendtime are writable after the
 * package is created.
 */
using System.Collections.Generic;

namespace Assets.SyleLin.Engine.Protocol
{
    public interface IUMDEventPackageMD20
    {
        string AppId { get; }
        string Platform { get; }
        uint? Checksum { get; set; }
        uint EventId { get; }
        uint RepeatNum { get; set; }
        uint SessionId { get; }
        uint UserHash { get; }
        uint DeviceHash { get; }
        int Sendtime { get; set; }
        Dictionary<object, object> EventParams { get; }
    }
}
