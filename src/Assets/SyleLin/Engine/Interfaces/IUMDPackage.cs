/*
 * Upload envelope holding app and device identity, timing counters and events. Both
 * implementations shown stamp SendTime and increment RepeatNum in PrepareToSend.
 */
using System.Collections.Generic;
using Assets.SyleLin.Engine;

namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDPackage
    {
        int IsTest { get; }
        string AppId { get; }
        string PlatformId { get; }
        string AppVersion { get; }
        string LibVersion { get; }
        string AppsFlyerId { get; }
        string DeviceHash { get; }
        string UserHash { get; }
        uint SendTime { get; }
        uint RepeatNum { get; }
        uint InstallTime { get; }
        List<UMDEvent> Events { get; }

		void PrepareToSend();
    }
}
