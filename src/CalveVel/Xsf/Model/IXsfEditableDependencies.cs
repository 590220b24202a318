/*
 * Declares the settings an XSF client reads: server URL and version, app name, data storage,
 * platform and several ids. The Facebook id, the Facebook token and XsfSid are read-only
 * properties, but each can be replaced through its own Update method.
 */
using Melteria.XsfClient.Dependencies;

namespace Calvevel.Xsf.Model {
	public interface IXsfEditableDependencies {
		string ServerUrl { get; }
		string ServerVersion { get; }
		string AppName { get; }
		IDataStorage DataStorage { get; }
		string Platform { get; }

		string InfinarioId { get; }
		string AnalyticId { get; }
		string DeviceId { get; }

		string FacebookId { get; }
		string FacebookToken { get; }
		string XsfSid { get; }
		void UpdateFbId(string newToken);
		void UpdateFbToken(string newToken);
		void UpdateXsfSid(string newToken);
	}
}
