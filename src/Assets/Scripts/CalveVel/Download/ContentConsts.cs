/*
 * Holds the fixed download content layout: thirteen packs of file names, the content folder name,
 * and the names and address of the update data. GetUploadPaths returns one pack by index and
 * StartUploadFiles exposes all packs at once, and both read the same jagged array. The first pack
 * holds the shared configuration JSON files and levels 1 to 20. Each later pack holds a few
 * placeholder-prefixed asset paths followed by the next twenty levels.
 */
using CalveVel.Application;

namespace Assets.Scripts.CalveVel.Download
{
	internal static class ContentConsts
	{
		/// <summary>
		/// Equals the number of inner arrays in LocationUploadPaths but is not computed from it, so
		/// adding or removing a pack means changing both.
		/// </summary>
		internal const int PacksCount = 13;
		internal const int StartPackCount = 1;
		internal const string DefaultContentVersion="0.0.0";

		/// <summary>
		/// Indexed by pack id from 0 to 12. Entries starting with {0} are composite-format
		/// templates and are not complete paths until a prefix is substituted, while the .json
		/// names carry no placeholder. Levels run in order across packs, twenty per pack, so pack n
		/// (n ≥ 1) holds levels 20n+1 to 20n+20. For example, pack 3 holds levels 61 to 80.
		/// </summary>
		static readonly string[][] LocationUploadPaths =
		{
			new string[] {"ab_test_paramtres.json", "Boosters.json", "Challenges.json", "FileVersionBase.json", "GamePurchases.json", "Map.json", "Offers.json", "PayGates.json", "Phrases.json", "PowerUps.json", "Shop.json", "UpdateData.json", "VirtualFriends.json", "Level 1.json", "Level 2.json", "Level 3.json", "Level 4.json", "Level 5.json", "Level 6.json", "Level 7.json", "Level 8.json", "Level 9.json", "Level 10.json", "Level 11.json", "Level 12.json", "Level 13.json", "Level 14.json", "Level 15.json", "Level 16.json", "Level 17.json", "Level 18.json", "Level 19.json", "Level 20.json"},
			new string[] {"{0}Audio/Space", "{0}(xhd) spacematerial", "{0}Audio/ST_location_2", "{0}(xhd) background 2", "{0}(xhd) location_2", "Level 21.json", "Level 22.json", "Level 23.json", "Level 24.json", "Level 25.json", "Level 26.json", "Level 27.json", "Level 28.json", "Level 29.json", "Level 30.json", "Level 31.json", "Level 32.json", "Level 33.json", "Level 34.json", "Level 35.json", "Level 36.json", "Level 37.json", "Level 38.json", "Level 39.json", "Level 40.json"},
			new string[] {"{0}Audio/ST_location_3", "{0}(xhd) background 3", "{0}(xhd) location_3", "Level 41.json", "Level 42.json", "Level 43.json", "Level 44.json", "Level 45.json", "Level 46.json", "Level 47.json", "Level 48.json", "Level 49.json", "Level 50.json", "Level 51.json", "Level 52.json", "Level 53.json", "Level 54.json", "Level 55.json", "Level 56.json", "Level 57.json", "Level 58.json", "Level 59.json", "Level 60.json"},
			new string[] {"{0}Audio/ST_location_4", "{0}(xhd) background 4", "{0}(xhd) location_4", "Level 61.json", "Level 62.json", "Level 63.json", "Level 64.json", "Level 65.json", "Level 66.json", "Level 67.json", "Level 68.json", "Level 69.json", "Level 70.json", "Level 71.json", "Level 72.json", "Level 73.json", "Level 74.json", "Level 75.json", "Level 76.json", "Level 77.json", "Level 78.json", "Level 79.json", "Level 80.json"},
			new string[] {"{0}Audio/ST_location_5", "{0}(xhd) background 5", "{0}(xhd) location_5", "Level 81.json", "Level 82.json", "Level 83.json", "Level 84.json", "Level 85.json", "Level 86.json", "Level 87.json", "Level 88.json", "Level 89.json", "Level 90.json", "Level 91.json", "Level 92.json", "Level 93.json", "Level 94.json", "Level 95.json", "Level 96.json", "Level 97.json", "Level 98.json", "Level 99.json", "Level 100.json"},
			new string[] {"{0}Audio/ST_location_6", "{0}(xhd) background 6", "{0}(xhd) location_6", "Level 101.json", "Level 102.json", "Level 103.json", "Level 104.json", "Level 105.json", "Level 106.json", "Level 107.json", "Level 108.json", "Level 109.json", "Level 110.json", "Level 111.json", "Level 112.json", "Level 113.json", "Level 114.json", "Level 115.json", "Level 116.json", "Level 117.json", "Level 118.json", "Level 119.json", "Level 120.json"},
			new string[] {"{0}Audio/ST_location_7", "{0}(xhd) background 7", "{0}(xhd) location_7", "Level 121.json", "Level 122.json", "Level 123.json", "Level 124.json", "Level 125.json", "Level 126.json", "Level 127.json", "Level 128.json", "Level 129.json", "Level 130.json", "Level 131.json", "Level 132.json", "Level 133.json", "Level 134.json", "Level 135.json", "Level 136.json", "Level 137.json", "Level 138.json", "Level 139.json", "Level 140.json"},
			new string[] {"{0}Audio/ST_location_8", "{0}(xhd) background 8", "{0}(xhd) location_8", "Level 141.json", "Level 142.json", "Level 143.json", "Level 144.json", "Level 145.json", "Level 146.json", "Level 147.json", "Level 148.json", "Level 149.json", "Level 150.json", "Level 151.json", "Level 152.json", "Level 153.json", "Level 154.json", "Level 155.json", "Level 156.json", "Level 157.json", "Level 158.json", "Level 159.json", "Level 160.json"},
			new string[] {"{0}Audio/ST_location_9", "{0}(xhd) background 9", "{0}(xhd) location_9", "Level 161.json", "Level 162.json", "Level 163.json", "Level 164.json", "Level 165.json", "Level 166.json", "Level 167.json", "Level 168.json", "Level 169.json", "Level 170.json", "Level 171.json", "Level 172.json", "Level 173.json", "Level 174.json", "Level 175.json", "Level 176.json", "Level 177.json", "Level 178.json", "Level 179.json", "Level 180.json"},
			new string[] {"{0}Audio/ST_location_10", "{0}(xhd) background 10", "{0}(xhd) location_10", "Level 181.json", "Level 182.json", "Level 183.json", "Level 184.json", "Level 185.json", "Level 186.json", "Level 187.json", "Level 188.json", "Level 189.json", "Level 190.json", "Level 191.json", "Level 192.json", "Level 193.json", "Level 194.json", "Level 195.json", "Level 196.json", "Level 197.json", "Level 198.json", "Level 199.json", "Level 200.json"},
			new string[] {"{0}Audio/ST_location_11", "{0}(xhd) background 11", "{0}(xhd) location_11", "Level 201.json", "Level 202.json", "Level 203.json", "Level 204.json", "Level 205.json", "Level 206.json", "Level 207.json", "Level 208.json", "Level 209.json", "Level 210.json", "Level 211.json", "Level 212.json", "Level 213.json", "Level 214.json", "Level 215.json", "Level 216.json", "Level 217.json", "Level 218.json", "Level 219.json", "Level 220.json"},
			new string[] {"{0}Audio/ST_location_12", "{0}(xhd) background 12", "{0}(xhd) location_12", "Level 221.json", "Level 222.json", "Level 223.json", "Level 224.json", "Level 225.json", "Level 226.json", "Level 227.json", "Level 228.json", "Level 229.json", "Level 230.json", "Level 231.json", "Level 232.json", "Level 233.json", "Level 234.json", "Level 235.json", "Level 236.json", "Level 237.json", "Level 238.json", "Level 239.json", "Level 240.json"},
			new string[] {"{0}Audio/ST_location_13", "{0}(xhd) background 13", "{0}(xhd) location_13", "Level 241.json", "Level 242.json", "Level 243.json", "Level 244.json", "Level 245.json", "Level 246.json", "Level 247.json", "Level 248.json", "Level 249.json", "Level 250.json", "Level 251.json", "Level 252.json", "Level 253.json", "Level 254.json", "Level 255.json", "Level 256.json", "Level 257.json", "Level 258.json", "Level 259.json", "Level 260.json"},
		};

		/// <summary>
		/// Same folder name that begins UpdateDataPath.
		/// </summary>
		internal static readonly string MainContentFolder = "Content";

		/// <summary>
		/// Returns the pack for the given id, or null past the end. For example, id 12 gives the
		/// pack with levels 241 to 260 and id 13 gives null. A negative id passes the check and
		/// throws IndexOutOfRangeException.
		/// </summary>
		internal static string[] GetUploadPaths(int id)
		{
			if (id >= LocationUploadPaths.Length)
			{
				// Callers must check for null before reading the pack.
				return null;
			}
			return LocationUploadPaths[id];
		}

		/// <summary>
		/// Returns the backing array itself, not a copy, so a change made through it is also seen
		/// by GetUploadPaths.
		/// </summary>
		public static string[][] StartUploadFiles
		{
			get { return LocationUploadPaths; }
		}

		/// <summary>
		/// Has no .json extension, unlike UpdateDataUrl and ContentVersionBasePath.
		/// </summary>
		public const string UpdateDataPath = "Content/UpdateData";
		/// <summary>
		/// Built once when the class's static fields are initialized, so a later change to
		/// contentFolderPath does not alter this URL. Constants are inlined and do not trigger that
		/// initialization, but reading any static readonly field here does.
		/// </summary>
		internal static readonly string UpdateDataUrl = BuildDataSettings.Get.contentFolderPath + "/UpdateData.json";
		public const string ContentVersionBasePath = "ContentVersionBase.json";
	}
}
