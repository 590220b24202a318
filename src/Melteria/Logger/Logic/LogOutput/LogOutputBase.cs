/*
 * Common base for the console, file and upload outputs; subclasses supply OutputLog.
 */
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogOutput
{
    public abstract class LogOutputBase : ILogOutput
    {

        public abstract void OutputLog(string group, LogData log);

    }
}
