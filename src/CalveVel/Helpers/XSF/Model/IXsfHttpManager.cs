/*
 * Declares the calls a caller makes to an XSF server for config, remote files, zip links, server
 * time and purchase validation. Every request method reports through an Action<HttpResult> and
 * also takes an object supplied by the caller. SetDependency hands in the server and the file
 * manager, and GetXsfServer returns a server object.
 */
using System;

using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.FileSystem.Model;
using CalveVel.Helpers.Http;

using Calvevel.Xsf;

using Melteria.XsfClient;

namespace CalveVel.Helpers.XSF.Model {
	public interface IXsfHttpManager {
		void SetDependency(ICustomXsfServer xsfServer, IFileManager fileManager);
		void AskConfig(string configName, string platform, string uid, string version, Action<HttpResult> responseCallback, object clientRequestObject);
		void GetRemoteFileLink(string remoteFileName, Action<HttpResult> responseCallback, object clientRequestObject);
		/// <summary>
		/// When requestMode is omitted, it defaults to FileRequestMode.Normal. GetFileAsJson uses
		/// the same default.
		/// </summary>
		void GetFileAsString(string remoteFileName, Action<HttpResult> responseCallback, object clientRequestObject, FileRequestMode requestMode = FileRequestMode.Normal);
		void GetFileAsJson(string remoteFileName, Action<HttpResult> responseCallback, object clientRequestObject, FileRequestMode requestMode = FileRequestMode.Normal);
		void GetZipLink(string fileList, Action<HttpResult> responseCallback, object clientRequestObject);
		void GetServerTime(Action<HttpResult> responseCallback, object clientRequestObject);
		void ValidatePurchase(string purchaseParams, Action<HttpResult> responseCallback, object clientRequestObject);
		ICustomXsfServer GetXsfServer();
		void ClearAll();
	}
}
