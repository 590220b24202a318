/*
 * Log output that forwards only log.Message to Crashlytics, and only when constructed with
 * isActive true; the flag never changes afterwards.
 */
using Fabric.Crashlytics;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{
    public class FabricLogOutput : LogOutputBase
    {
        private bool _isActive;

        public FabricLogOutput(bool isActive)
        {
            _isActive = isActive;
        }

        public override void OutputLog(string group, LogData log)
        {
            if (!_isActive)
                return;

            Crashlytics.Log(log.Message);
        }
    }
}
