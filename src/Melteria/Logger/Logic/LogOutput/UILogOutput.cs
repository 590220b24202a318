/*
 * Log output that forwards only assert, exception and error entries to a registered on-screen
 * view, and appends the stack trace when one is present. It does nothing while inactive or before
 * a view is registered.
 */
using System.Diagnostics;
using UnityEngine;
using Melteria.Logger.Model;
using CONDITIONAL = System.Diagnostics.ConditionalAttribute;

namespace Melteria.Logger.Logic.LogOutput
{
	public class UILogOutput : LogOutputBase
	{
		public UILogOutput(bool isActive)
		{
			_isActive = isActive;
		}

		public void RegisterView(IUILogView logView)
		{
			_logView = logView;
		}

		public override void OutputLog(string group, LogData log)
		{
			if(!_isActive || _logView == null)
			{
				return;
			}

			bool isMsg = log.Type == LogType.Assert ||
						 log.Type == LogType.Exception || 
						 log.Type == LogType.Error;
			
			if (isMsg)
			{
				string msg = !log.StackTrace.IsEmpty() ? 
					string.Format("{0} \n{1}", log.Message, log.StackTrace.GetStackTrace()) : 
					log.Message;
				_logView.ShowLog(log.Type, log.Tag, msg);
			}
		}

		private bool _isActive;

		private IUILogView _logView;
	}
}
