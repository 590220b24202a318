/*
 * Declares registration of log providers and log outputs with a single mediator.
 */
using Melteria.Logger.Logic.LogOutput;
using Melteria.Logger.Logic.LogProvider;

namespace Melteria.Logger.Logic {
    public interface ILogMediator {
        void RegisterLogProvider(ILogProvider loggerProvider);
        void RegisterLogOutput(ILogOutput loggerOutput);
    }
}
