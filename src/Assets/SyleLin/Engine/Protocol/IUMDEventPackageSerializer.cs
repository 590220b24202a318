using System;
using System.IO;

namespace Assets.SyleLin.Engine.Protocol
{
    /// <summary>
    /// Writes event packages to a stream.
    /// </summary>
    public interface IUMDEventPackageSerializer
    {
        /// <summary>
        /// Pack event package into given stream
        /// </summary>
        /// <param name="stream">stream to save content</param>
        /// <param name="eventPackage">value to save</param>
        void Pack(Stream stream, Object eventPackage);

        /// <summary>
        /// Update the given stream with event parameters and the data to send
        /// </summary>
        /// <param name="stream">stream to save content</param>
        /// <param name="eventPackage">value to save</param>
        void UpdateParametersAndGetDataToSend(Stream stream, Object eventPackage);
    }
}
