/*
 * Holds the JSON key names used by the exchange request and response models, and maps each
 * OperationType to its lowercase, underscore-separated wire key.
 */
using System.Collections.Generic;

namespace Melteria.XsfClient.Modules.Exchange
{
    internal static class Strings
    {
        public const string UID = "uid";
        public const string NAME = "name";
        public const string TIMEOUT = "timeout";
        public const string BEGGING = "begging";
        public const string BEG = "beg";
        public const string ANSWER = "answer";
        public const string ALL = "all";
        public const string CHECK = "check";
        public const string STATUSES = "statuses";

        private const string BEG_KEY = "beg";
        private const string MODEST_BEG_KEY = "modest_beg";
        private const string DONATE_KEY = "donate";
        private const string IGNORE_KEY = "ignore";
        private const string GRANT_KEY = "grant";
        private const string CLEAR_GRANTS_KEY = "clear_grants";
        private const string RECALL_KEY = "recall";

        /// <summary>
        /// Seven operation types have a wire key here. GetOperationKey throws KeyNotFoundException
        /// for any other value, so a new enum member needs an entry. Each key equals its enum name
        /// once underscores are dropped and case is ignored, which the response parser depends on.
        /// </summary>
        private static readonly IDictionary<OperationType, string> _keys = new Dictionary<OperationType, string>
        {
            { OperationType.Beg, BEG_KEY },
            { OperationType.ModestBeg, MODEST_BEG_KEY },
            { OperationType.Donate, DONATE_KEY },
            { OperationType.Ignore, IGNORE_KEY },
            { OperationType.Grant, GRANT_KEY },
            { OperationType.ClearGrants, CLEAR_GRANTS_KEY },
            { OperationType.Recall, RECALL_KEY }
        };

        public static string GetOperationKey(OperationType operationType)
        {
            return _keys[operationType];
        }
    }
}
