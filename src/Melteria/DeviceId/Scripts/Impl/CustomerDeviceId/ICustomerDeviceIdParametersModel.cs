/*
 * Settings for customer device id lookup: a server URL and a log message handler.
 */
using System;
using Melteria.DeviceId.Scripts.Logging;

namespace Melteria.DeviceId.Scripts.Impl.CustomerDeviceId
{
    public interface ICustomerDeviceIdParametersModel
    {
        string ServerUrl { get; }
        Action<LogMessage> LogHandler { get; }
    }
}
