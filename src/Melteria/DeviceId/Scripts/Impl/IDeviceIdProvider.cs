/*
 * Internal source of a device id string through a single GetId call.
 */
namespace Melteria.DeviceId.Scripts.Impl {
  internal interface IDeviceIdProvider {
    string GetId();
  }
}
