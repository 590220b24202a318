/*
 * Internal store that saves and reads string values by key.
 */
namespace Melteria.DeviceId.Scripts.Wrappers {
  internal interface IKeychainWrapper {
    void AddValue(string key, string data);
    string GetValue(string key);
  }
}
