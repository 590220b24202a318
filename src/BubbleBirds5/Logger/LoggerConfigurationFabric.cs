/*
 * Builds a logger configuration from debug settings supplied by the server config. CreateConfig
 * starts from a fresh LoggerConfigurationData that keeps its field defaults, and returns it
 * unchanged when no config manager is given. Otherwise it returns a named template from
 * ConfigTemplateManager, or it overrides each field whose key is present. A missing key leaves
 * that field's default in place.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.ServerConfig.Logic;
using UnityEngine;
using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic.LogOutput;

namespace BubbleBirds5.Logger
{
	public class LoggerConfigurationFabric
	{
	    private const string FABRIC_ENABLE = "fabricOutputEnable";

		private const string ALL_LOG = "outputAllLog";
		private const string SELECTED_TAGS = "allSelectedTags";
		private const string SAVE_STATE = "saveState";

		private const string UPLOAD_SERVER = "isUploadFileToServerEnable";
		private const string SAVE_FILE = "isSaveToFileEnable";
		private const string MAX_SESSION_LOGS = "sessionLogsMaxCount";
		private const string MAX_COUNT_ARCHIVE = "maxCountArchives";

		private const string CUSTOM_STACK_TRACE = "customProviderStackTraceEnable";

		private const string CONFIG_TEMPLATE = "configTemplate";

		public static LoggerConfigurationData CreateConfig(IServerConfigManager debugConfig)
		{
			LoggerConfigurationData result = ScriptableObject.CreateInstance<LoggerConfigurationData>();
			result.name = "Custom";

			if (debugConfig == null)
				return result;

			// A non-empty template name that resolves to a stored config wins outright. The
			// template is returned and none of the per-key overrides below apply. An unknown name
			// falls through to those overrides.
			if(debugConfig.Contain(CONFIG_TEMPLATE))
			{
				var configName = debugConfig.GetString(CONFIG_TEMPLATE);
                if (!string.IsNullOrEmpty(configName))
				{
					var config = ConfigTemplateManager.GetConfig(configName);
					if (config != null)
					{
						return config;
					}
				}
			}
			if (debugConfig.Contain(ALL_LOG))
			{ 
				result.OutputAllLog = debugConfig.GetBool(ALL_LOG);
			}

			if (debugConfig.Contain(SELECTED_TAGS))
			{
				string tags = debugConfig.GetString(SELECTED_TAGS);
				// Split keeps the pieces exactly as written, so "net,ui" adds the two entries
				// "net" and "ui". They are appended to the list the asset already holds.
				string[] split = tags.Split(',');
				result.AllSelectedTags.AddRange(split);
			}

			if (debugConfig.Contain(SAVE_STATE))
			{
				// The integer is mapped through ParseState, so 1 gives everything and any other
				// number, such as 2 or -1, gives normal.
				int state = debugConfig.GetInt(SAVE_STATE);
				result.SaveState = ParseState(state);
			}

			if (debugConfig.Contain(UPLOAD_SERVER))
			{
				result.IsUploadFileToServerEnable = debugConfig.GetBool(UPLOAD_SERVER);
			}

			if (debugConfig.Contain(SAVE_FILE))
			{
				result.IsSaveToFileEnable = debugConfig.GetBool(SAVE_FILE);
			}

			if (debugConfig.Contain(MAX_SESSION_LOGS))
			{
				result.SessionLogsMaxCount = debugConfig.GetInt(MAX_SESSION_LOGS);
			}

			if (debugConfig.Contain(MAX_COUNT_ARCHIVE))
			{
				result.MaxCountArchives = debugConfig.GetInt(MAX_COUNT_ARCHIVE);
			}

			if (debugConfig.Contain(CUSTOM_STACK_TRACE))
			{
				result.CustomProviderStackTraceEnable = debugConfig.GetBool(CUSTOM_STACK_TRACE);
			}
		    if (debugConfig.Contain(FABRIC_ENABLE))
		    {
		        result.FabricOutputEnable = debugConfig.GetBool(FABRIC_ENABLE);
			}

			return result;

		}


		/// <summary>
		/// Maps 1 to everything, and 0 and every unlisted number to normal. A server value out of
		/// range therefore still yields a state instead of throwing.
		/// </summary>
		private static LogSaveState ParseState(int numState)
		{
			switch (numState)
			{
				case 0:
					return LogSaveState.normal;
				case 1:
					return LogSaveState.everything;
				default:
					return LogSaveState.normal;
			}

		}
	}
}
