/*
 * Shows a log entry with its Unity log type and tag in the UI.
 */
using UnityEngine;

namespace Melteria.Logger.Logic.LogOutput
{
    public interface IUILogView
    {
        void ShowLog(LogType type, string tag, string log);
    }
}
