/*
 * Returns a customer device id and also reports success or failure through callbacks.
 */
using System;

namespace Melteria.DeviceId.Scripts.Impl.CustomerDeviceId
{
    internal interface ICustomerDeviceIdProvider
    {
        string GetCustomerDeviceId(bool appAlreadyReleased, Action<string> OnSuccess, Action<string> OnFail);
    }
}
