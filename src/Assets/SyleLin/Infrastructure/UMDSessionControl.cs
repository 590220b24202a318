using System;
using Assets.SyleLin.Engine.Const;

namespace Assets.SyleLin.Infrastructure
{
	internal class UMDSessionControl
	{
		private readonly IUMDSessionIdControlOptions _umdOptions;
		private DateTime? _pauseSatrtTime;

		public UMDSessionControl(IUMDSessionIdControlOptions umdOptions)
		{
			_umdOptions = umdOptions;
			UMDUpdateManager.Instance.ApplicationPause += Instance_ApplicationPause;
		}

		private void Instance_ApplicationPause(object sender, EventArgs<bool> e)
		{
			//при паузе мы запоминаем время начало паузы, при выходе из паузы мы сравниваем разницу между нуллом и сейчасом и если разница больше
			//определенного количества обнуляем сессионid
			CheckSessionID(e.Value);
		}

		private bool SessionIdExpired
		{
			get {
				return _pauseSatrtTime.HasValue && ((DateTime.Now - _pauseSatrtTime)?? TimeSpan.MaxValue) > UMDConstant.SessionIdOnPauseTimeOut;
			} 
		}

		public event EventHandler SessionChanged;

		private void CheckSessionID(bool pauseStatus)
		{
			if (pauseStatus)
			{
				_pauseSatrtTime = DateTime.Now;
			}
			else
			{
				//выходим из паузы
				if (SessionIdExpired)
				{
					ResetSessionID();
				}

				_pauseSatrtTime = null;
			}
		}

		private void ResetSessionID()
		{
			_umdOptions.SessionId = null;
			SessionChanged?.Invoke(this,new EventArgs());
		}
	}
}
