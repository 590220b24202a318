/*
 * Event payload that carries one LogData entry and a group name, which defaults to empty.
 */
using System;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic.LogProvider
{
    public class ReceivLog : EventArgs
    {
        public LogData LogMsg;
        public string Group = string.Empty;
    }
}
