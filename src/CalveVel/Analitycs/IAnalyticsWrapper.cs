/*
 * Each analytics backend implements this contract: an Init step, setters for version, device, user
 * and unique id, event logging with object-valued parameters of the same shape as
 * IAnalyticsManager.SendEvent, and calls to start, stop, pause and report the session.
 */
using System.Collections.Generic;
using CalveVel.Users;

namespace CalveVel.Analitycs
{
    public interface IAnalyticsWrapper
    {
        void Init();
        void LogApplicationVersion(string version);
        void LogDeviceInfo(DeviceInfo info);
        void LogUserInfo(UserInfo info);
        void SetUniqueId(string uid);
        void Update(Dictionary<string, object> parameters);
        void LogEvent(string eventId, Dictionary<string, object> eventParams);
        void StartSession();
        void StopSession();
        void SessionStatus(bool status);
        void PauseSession(bool pauseOn);
        void ForseUnpause();
    }
}
