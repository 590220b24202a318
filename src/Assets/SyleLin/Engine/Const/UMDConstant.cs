using System;
using Assets.SyleLin.Interfaces;
using CalveVel.Helpers.XSF;
using UnityEngine;

namespace Assets.SyleLin.Engine.Const
{
    /// <summary>
    /// Defaults, limits, file templates and PlayerPrefs keys of the UMD client.
    /// </summary>
    public static class UMDConstant
    {
        public const string UMDTag = "#UMD";

        /// <summary>
        /// Endpoints on the server address; one package, or several at once.
        /// </summary>
        public const string LogEndpoint = "/umd/event";
        public const string LogBulkEndpoint = "/umd/bulk";

        /// <summary>
        /// The game server's address, set at start-up.
        /// </summary>
        public static string DefaultServerUrl
        {
            get { return XSFHttpConsts.XSF_URL; }
        }

        public static string DefaultPlatformId
        {
            get { return Application.platform.ToString().ToLower(); }
        }

        public const int DefaultSchemaId = 2;
        public const UMDLoggingLevel DefaultLoggingLevel = UMDLoggingLevel.ErrorsAndWarnings;
        public const bool DefaultLogFileEnabled = false;

        /// <summary>
        /// {0} is the IO folder of the options.
        /// </summary>
        public const string PathLogsTemplate = "{0}/Logs";
        public const string PacketsFnTemplate = "{0}/umd_packets.dat";

        public const int MaxPacketsInQuerry = 1000;
        public const int MaxPacketsInProcess = 50;
        public const int MinPacketsForBulkRequest = 2;
        public const float PacketsSenderCheckInterval = 5f;
        /// <summary>
        /// A package whose retry wait would pass this many seconds is dropped.
        /// </summary>
        public const int MaxPacketPauseTimeSec = 3600;

        /// <summary>
        /// A pause longer than this starts a new session id.
        /// </summary>
        public static readonly TimeSpan SessionIdOnPauseTimeOut = TimeSpan.FromMinutes(30);

        public const string SessionStartTimestamp = "UMD_SessionStartTimestamp";
        public const string SessionStartProperties = "UMD_SessionStartProperties";
        public const string SessionEndTimestamp = "UMD_SessionEndTimestamp";
        public const string SessionEndProperties = "UMD_SessionEndProperties";
        public const string SessionTick = "UMD_SessionTick";
    }
}
