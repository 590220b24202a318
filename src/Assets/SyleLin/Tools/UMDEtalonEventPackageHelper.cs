/*
 * Supplies one fixed event package built from hard-coded options and parameters, together with a
 * fixed checksum constant and a fixed packed byte array. UMD.LogEtalonEvent queues the package
 * returned by CreateEventPackageWithEtalonOptions.
 */
using System.Collections.Generic;
using Assets.SyleLin.Engine;
using Assets.SyleLin.Engine.Interfaces;

namespace Assets.SyleLin.Tools {
	public class UMDEtalonEventPackageHelper {
		public static readonly uint EtlonCheckSum = 0x7f253e83;

		/// <summary>
		/// A plain settable implementation of IUMDEventPackageOptions. Unlike UMDOptions, reading
		/// EventId here returns the stored value and advances no counter.
		/// </summary>
		public class UMDEventPackageOptions : IUMDEventPackageOptions {
			public string AppId { get; set; }
			public string Platform { get; set; }
			public uint SessionId { get; set; }
			public uint UserHash { get; set; }
			public uint DeviceHash { get; set; }
			public uint EventId { get; set; }
		}

		public readonly static UMDEventPackageOptions EtalonEventPackageOptions = new UMDEventPackageOptions() {
			AppId = "color_quest",
			Platform = "googleplay",
			SessionId = 0x92294da1,
			UserHash = 0,
			DeviceHash = 0x8a68bb20,
			EventId = 17
		};

		/// <summary>
		/// Only the field is readonly: the dictionary itself stays mutable, and every package from
		/// CreateEventPackageWithEtalonOptions receives this same instance.
		/// </summary>
		public readonly static Dictionary<object, object> EtalonParams= new Dictionary<object, object>()
		{
			{"app_id", "color_quest"},
			{"device_id", ""},
			{"event_type", "PauseScreenPresentedEvent"},
			{"level_number",3},
			{"platform", "googleplay"},
			{"test",0},
			{"timestamp",1446445974u},
			{"user_id", "58cffe47300ebbe7"},
			{"version", "1.4.0"}
		};

		public static UMDEventPackage CreateEventPackageWithEtalonOptions() {
			// Sendtime is set to the same value as the timestamp entry in EtalonParams, and
			// RepeatNum is fixed at 1.
			UMDEventPackage eventPackage = new UMDEventPackage(EtalonEventPackageOptions, EtalonParams) {
                RepeatNum = 1,
                Sendtime = 1446445974
			};

			return eventPackage;
		}

		public readonly static byte[] EtalonPackedData = System.Convert.FromBase64String("mqwgY29sb3JfcXVlc3SsICBnb29nbGVwbGF5qDdmMjUzZTgzqDAwMDAwMDExqDAwMDAwMDAxqDkyMjk0ZGExqDAwMDAwMDAwqDhhNjhiYjIwqDU2MzcwMzk2iaZhcHBfaWSrY29sb3JfcXVlc3SpZGV2aWNlX2lkoKpldmVudF90eXBluVBhdXNlU2NyZWVuUHJlc2VudGVkRXZlbnSsbGV2ZWxfbnVtYmVyA6hwbGF0Zm9ybapnb29nbGVwbGF5pHRlc3QAqXRpbWVzdGFtcM5WNwOWp3VzZXJfaWSwNThjZmZlNDczMDBlYmJlN6d2ZXJzaW9upTEuNC4w");  //binary codes rendered as Base64
	}
}
