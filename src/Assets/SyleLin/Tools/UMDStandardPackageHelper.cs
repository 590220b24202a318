/*
 * Provides a fixed sample event and package with known field values, plus a fixed byte array
 * decoded from a Base64 literal and exposed as StandardEventData. GetStandardEvent signs the
 * shared sample event with the caller's options and refreshes its JSON before returning it.
 */
using Assets.SyleLin.Const;
using Assets.SyleLin.Engine;
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Infrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Assets.SyleLin.Tools
{
	public class UMDStandardPackageHelper
	{
		/// <summary>
		/// Static initializers run in textual order, so this list must stay above StandardEvent,
		/// which reads it; moved below, Parameters would be null. Values are converted at
		/// construction: 3 becomes "3", the int array becomes "[1, 2, 3]" and the enum becomes
		/// "AppPausedEvent".
		/// </summary>
		static readonly List<UMDEventParameter> StandardParams = new List<UMDEventParameter>
		{
			new UMDEventParameter("level_number", 3),
			new UMDEventParameter("things_used", new[]{1, 2, 3}),
			new UMDEventParameter("pauses", new List<float>{0.1f, 0.2f, 0.3f}),
			new UMDEventParameter("test_enum", UMDDefaultEventTypes.AppPausedEvent),
		};

		static readonly UMDEvent StandardEvent = new UMDEvent
		{
			EventTime = 1546300800,
			EventId = "3",
			EventType = "StandardEvent",
			SessionId = "1546300800",
			Parameters = StandardParams,
		};

		public static readonly UMDSimplePackage StandardPackage = new UMDSimplePackage
		{
			IsTest = 1,
			AppId = "color_quest",
			PlatformId = "googleplay",
			AppVersion = "0.0.1",
			LibVersion = "0.0.1",
			AppsFlyerId = "test_appsflyer_X0985DGRHTE43",
			DeviceHash = 2322119456.ToString(CultureInfo.InvariantCulture),
			UserHash = 0.ToString(CultureInfo.InvariantCulture),
			SendTime = 1546300800,
			RepeatNum = 1,
			InstallTime = 1546300800,
			Events = new List<UMDEvent>
			{
				StandardEvent
			}
		};

		static readonly byte[] StandardEventPackedDataJson = Convert.FromBase64String(
			"ew0KICAic2Vzc2lvbl9pZCI6ICIxNTQ2MzAwODAwIiwNCiAgImV2ZW50X3RpbWUiOiAxNTQ2MzAwODAwLA0KICAiZXZlbnRfdHlwZSI6ICJTdGFuZGFyZEV2ZW50IiwNCiAgImV2ZW50X2lkIjogIjMiLA0KICAic2lnbmF0dXJlIjogIjdmMmE4ZjFlZTZmYzI5YWU4MjgwNTJmNjVhYmFiYTUwIiwNCiAgImxldmVsX251bWJlciI6IDMsDQogICJ0aGluZ3NfdXNlZCI6IFsNCiAgICAxLA0KICAgIDIsDQogICAgMw0KICBdLA0KICAicGF1c2VzIjogWw0KICAgIDAuMSwNCiAgICAwLjIsDQogICAgMC4zDQogIF0sDQogICJ0ZXN0X2VudW0iOiAiQXBwUGF1c2VkRXZlbnQiDQp9");

		public static byte[] StandardEventData => StandardEventPackedDataJson;

		public static UMDEvent GetStandardEvent(IUMDOptions options)
		{
			// result is the static StandardEvent itself, not a copy, so the signature and JSON
			// stay set on it for later callers and for StandardPackage.
			UMDEvent result = StandardEvent;
			result.Signature = UMDEventSign.Sign(options, StandardEvent);
			result.UpdateJson();
			return result;
		}

		public UMDStandardPackageHelper()
		{
		}
	}
}
