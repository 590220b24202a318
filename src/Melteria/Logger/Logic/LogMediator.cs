/*
 * Connects providers to outputs. Each registered provider's OnReceiveLog event is routed through
 * the filter, and accepted entries go, with their group, to every registered output in
 * registration order.
 */
using System.Collections.Generic;
using Melteria.Logger.Logic.LogOutput;
using Melteria.Logger.Logic.LogProvider;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic
{
    public class LogMediator : ILogMediator
    {

        private List<ILogOutput> _outputs = new List<ILogOutput>();
        private List<ILogProvider> _providers = new List<ILogProvider>();

        private ILogFilter _logFilter;

        public LogMediator(ILogFilter logFilter)
        {
            _logFilter = logFilter;
        }

        public void RegisterLogOutput(ILogOutput loggerOutput)
        {
            // At most one output is kept per concrete type; registering a second instance of the
            // same type is silently ignored.
            var result = _outputs.Find(x => x.GetType() == loggerOutput.GetType());
            if (result == null)
            {
                _outputs.Add(loggerOutput);
            }
        }

        public void RegisterLogProvider(ILogProvider loggerProvider)
        {
            // Subscribes only when the provider type is new, so a repeated registration cannot
            // deliver each entry twice.
            var result = _providers.Find(x => x.GetType() == loggerProvider.GetType());
            if (result == null)
            {
                loggerProvider.OnReceiveLog += OnReceiveLog;
                _providers.Add(loggerProvider);
            }
        }

        private void OnReceiveLog(object sender, ReceivLog log)
        {
            bool canSendLog = _logFilter.CanSendByLogData(log.LogMsg);
            if (!canSendLog)
            {
                return;
            }

            // The group lookup runs only after the filter has accepted the entry.
            string group = _logFilter.GetGroupByLogData(log.LogMsg);

            foreach (ILogOutput output in _outputs)
            {
                output.OutputLog(group, log.LogMsg);
            }
        }


    }

}
