/*
 * Mutable IUMDPackage whose fields are all publicly settable, used to build fixed packages such as
 * UMDStandardPackageHelper.StandardPackage.
 */
using Assets.SyleLin.Engine;
using Assets.SyleLin.Engine.Interfaces;
using System.Collections.Generic;

namespace Assets.SyleLin.Tools
{
	public class UMDSimplePackage : IUMDPackage
	{
		public int IsTest { get; set; }
		public string AppId { get; set; }
		public string PlatformId { get; set; }
		public string AppVersion { get; set; }
		public string LibVersion { get; set; }
		public string AppsFlyerId { get; set; }
		public string DeviceHash { get; set; }
		public string UserHash { get; set; }
		public uint SendTime { get; set; }
		public uint RepeatNum { get; set; }
		public uint InstallTime { get; set; }
		public List<UMDEvent> Events { get; set; }

		/// <summary>
		/// Each call stamps SendTime from UMDTools.SecondsFromUnixEra and adds one to RepeatNum, so
		/// 1 becomes 2.
		/// </summary>
		public void PrepareToSend()
		{
            SendTime = UMDTools.SecondsFromUnixEra;
            RepeatNum++;
		}

		/// <summary>
		/// Events stays null until it is assigned.
		/// </summary>
		public UMDSimplePackage()
		{
		}
	}
}
