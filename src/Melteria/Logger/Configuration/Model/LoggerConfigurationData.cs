/*
 * ScriptableObject holding logger settings. It can be created as an asset from the editor menu, or
 * at runtime by LoggerConfigurationFabric, which overrides fields from the server config. The
 * field initializers are the defaults kept when a key is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Melteria.Logger.Configuration.Model
{
	[CreateAssetMenu(fileName = "LoggerConfiguration", menuName = "Logger/Create Logger Configuration Template", order = 1)]
	public class LoggerConfigurationData : ScriptableObject
	{
		
		[Header("BBV Settings")]
		public bool FabricOutputEnable;

		[Header("Filter settings")]
		public bool OutputAllLog = false;
		/// <summary>
		/// LoggerConfigurationFabric appends entries to this list from a comma-separated server
		/// string.
		/// </summary>
		public List<string> AllSelectedTags = new List<string>();

		[Header("Optimizer settings")]
		public Logic.LogOutput.LogSaveState SaveState;

		[Header("Provider settings")]
		public bool CustomProviderStackTraceEnable = false;

		[Header("Output settings")]
		public bool IsUploadFileToServerEnable = true;
		public bool IsSaveToFileEnable = true;

		[Header("Settings for save to file ")]
		public int SessionLogsMaxCount = 3;

		[Header("Settings for upload to file ")]
		public int MaxCountArchives = 3;
	}
}
