/*
 * Configuration for sending an event packet: a coroutine starter, the server URL, file access with
 * its path, and the package serializer.
 */
using Assets.SyleLin.Engine.Protocol;
using Assets.SyleLin.Interfaces;

namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDSendEventPacketRequestOptions
    {
        IUMDCoroutine UnityHelper { get; }

        string ServerUrl { get; }

        /// <summary>
        /// IOPath and ClientIO have setters, unlike the other members, so they can be assigned
        /// after the options object exists.
        /// </summary>
        string IOPath { get; set; }
        IUMDClientIO ClientIO { get; set; }
        IUMDEventPackageSerializer EventPackageSerializer { get; }
    }
}
