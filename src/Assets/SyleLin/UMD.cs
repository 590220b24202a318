/*
 * Validates the options, wires up the logger, serializer, event queue, sender and session control,
 * and routes every LogEvent overload into one method that builds a package and adds it to the
 * queue. InitInstance must run before Instance is read, and later InitInstance calls return the
 * first object and ignore their argument. Session changes reported by the session control are
 * re-raised through this object's SessionChanged event.
 */
using System;
using System.Collections.Generic;
using Assets.SyleLin.Const;
using Assets.SyleLin.Engine;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Engine.Protocol;
using Assets.SyleLin.Infrastructure;
using Assets.SyleLin.Interfaces;
using Assets.SyleLin.Interfaces.StandartEvents;
using Assets.SyleLin.Tools;

namespace Assets.SyleLin {
	/// <summary>
	/// Represents main UMD object
	/// </summary>
	public sealed class UMD : IUMD {
		public const string VERSION = "1.0.0";

		private static IUMD _instance;

		private readonly UMDOptions _umdOptions;
		private readonly UMDEventPackesListManager _eventPackesListManager;

		/// <summary>
		/// Options are checked before any subsystem starts, so a missing AppId, ServerUrl,
		/// DeviceHash, AppVersion or PlatformId fails at once, with no logger or sender created.
		/// </summary>
		private UMD(UMDOptions umdOptions) {
			if (umdOptions == null) {
				throw new ArgumentNullException("umdOptions");
			}
			if (string.IsNullOrEmpty(umdOptions.AppId)) {
				throw new ArgumentException("UMDOptions.AppId is incorrect");
			}
			if (string.IsNullOrEmpty(umdOptions.ServerUrl)) {
				throw new ArgumentException("UMDOptions.ServerUrl is incorrect");
			}
			if ((umdOptions.DeviceHash == null) || (umdOptions.DeviceHash.Length == 0)) {
				throw new ArgumentException("UMDOptions.DeviceHash is incorrect");
			}
			if (string.IsNullOrEmpty(umdOptions.AppVersion)) {
				throw new ArgumentException("UMDOptions.AppVersion is incorrect");
			}
			if (string.IsNullOrEmpty(umdOptions.PlatformId)) {
				throw new ArgumentException("UMDOptions.PlatformId is incorrect");
			}

			this._umdOptions = umdOptions;

			UMDLogger.InitInstance(this._umdOptions);

			// The serializer is stored on the options before the sender is constructed, so the
			// sender can reach it through
			// IUMDSendEventPacketRequestOptions.EventPackageSerializer.
			IUMDEventPackageSerializer umdEventPackageSerializer = UMDEventPackageMD20Serializer.InitInstance(this._umdOptions.DetailedLogOfEventPackageBeforeSend);
			this._umdOptions.EventPackageSerializer = umdEventPackageSerializer;

			this._eventPackesListManager = new UMDEventPackesListManager(this._umdOptions); //!!! Создаем и инициализиим объект, который хранит очередь событий:

			// The sender gets the same list manager that LogEvent fills, so both share one queue.
			var umdEventPacketsSender = new UMDEventPacketsSender(this._umdOptions, this._eventPackesListManager);
			umdEventPacketsSender.StartProcessing(); //!!! Инициализируем объект, который отправляет события на сервер

			var umdSessionControl = new UMDSessionControl(umdOptions);
			umdSessionControl.SessionChanged += this.onSessionChanged; //!!! подписываемся на обновления состояния сеанса

			UMDLogger.Log( String.Format( "UMD Initialized (Appid: {0} version {1}; Platform: {2})",umdOptions.AppId, umdOptions.AppVersion, umdOptions.PlatformId));
		}

		public int QueryCount { get {return this._eventPackesListManager != null ? this._eventPackesListManager.Count : 0;} }



		public static IUMD Instance {
			get {
				if (_instance == null) {
					throw new UnityEngine.UnityException(Infrastructure.Shared.UMDErrorMessages.ErrorInitInstanceNotCalled);
				}

				return _instance;
			}
		}

		public static IUMD InitInstance(UMDOptions umdOptions) {
			// When an instance already exists, the new options are neither used nor validated.
			var instance = _instance ?? new UMD(umdOptions);

			_instance = instance;
			return instance;
		}

		public void LogEvent(string eventType) {
			if (string.IsNullOrEmpty(eventType)) {
				throw new ArgumentNullException("eventType");
			}

			// Passes null parameters. The enum overloads below also end up here, through the event
			// type's name.
			this.LogEvent(eventType, null);
		}

		public void LogEvent(UMDDefaultEventTypes eventType) {
			if (eventType == UMDDefaultEventTypes.NotSet) {
				throw new System.ArgumentException("eventType");
			}

			this.LogEvent(eventType.ToString());
		}

		public void LogEvent(string eventType, Dictionary<string, object> parameters) {
			if (string.IsNullOrEmpty(eventType)) {
				throw new ArgumentNullException("eventType");
			}

			UMDLogger.Log(String.Format("UMD event \"{0}\" Registered", eventType));

			// The options object fills both of the last two arguments, since UMDOptions implements
			// several option interfaces.
			var eventPackage = UMDEventPacketService.CreateEventPackage(eventType, parameters, this._umdOptions, this._umdOptions);
			this._eventPackesListManager.Add(eventPackage);
		}

		public void LogEvent(UMDDefaultEventTypes eventType, Dictionary<string, object> parameters) {
			if (eventType == UMDDefaultEventTypes.NotSet) {
				throw new System.ArgumentException("eventType");
			}

			this.LogEvent(eventType.ToString(), parameters);
		}

		public void LogEvent(UMDDefaultEventTypes eventType, IUMDBaseEventArgs mdEventArgs) {
			// The args null check comes first, so a null argument combined with NotSet raises
			// ArgumentNullException rather than ArgumentException.
			if (mdEventArgs == null) {
				throw new System.ArgumentNullException("mdEventArgs");
			}

			if (eventType == UMDDefaultEventTypes.NotSet) {
				throw new System.ArgumentException("eventType");
			}

			this.LogEvent(eventType, UMDEventParametersExtractorService.ExtractParameters(eventType, mdEventArgs));
		}

		public void LogEvent(IUMDBaseEvent mdEvent) {
			if (mdEvent == null) {
				throw new System.ArgumentNullException("mdEvent");
			}

			if (mdEvent.EventType == UMDDefaultEventTypes.NotSet) {
				throw new System.ArgumentException("mdEvent");
			}

			this.LogEvent(mdEvent.EventType, UMDEventParametersExtractorService.ExtractParameters(mdEvent));
		}

		/// <summary>
		/// Register Etalon Event
		/// </summary>
		public void LogEtalonEvent() {
			// Skips CreateEventPackage and the options entirely: the fixed package carries its own
			// session, event ID and parameters.
			this._eventPackesListManager.Add(UMDEtalonEventPackageHelper.CreateEventPackageWithEtalonOptions());
			UMDLogger.Log("UMD Etalon Event Registered");
		}

		#region SessionChanged event
		private EventHandler _sessionChanged;
		public event EventHandler SessionChanged {
			// Lock-free add: read the current delegate, build the combined one, and store it only
			// if the field still holds the value that was read; otherwise another thread changed
			// it, so the loop retries.
			add {
				EventHandler handler;
				EventHandler newHandler;
				do {
					handler = this._sessionChanged;
					newHandler = (EventHandler)Delegate.Combine(handler, value);
				} while (System.Threading.Interlocked.CompareExchange(ref this._sessionChanged, newHandler, handler) != handler);
			}

			remove {
				EventHandler handler;
				EventHandler newHandler;
				do {
					handler = this._sessionChanged;
					newHandler = (EventHandler)Delegate.Remove(handler, value);
				} while (System.Threading.Interlocked.CompareExchange(ref this._sessionChanged, newHandler, handler) != handler);
			}
		}

		private void onSessionChanged(object sender, EventArgs e) {
			UMDLogger.Log("UMD SessionId Changed");
			if (this._sessionChanged != null) {
				// Handlers receive this UMD as the sender, not the session control, along with a
				// fresh empty EventArgs.
				this._sessionChanged(this, new EventArgs());
			}
		}
		#endregion
	}
}
