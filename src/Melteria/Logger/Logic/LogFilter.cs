/*
 * Decides whether a log entry belongs to one of a list of group names, and to which one, by
 * checking the entry's tag, then its sender's type name, then its stack trace. Groups are added
 * with AddTags and kept in insertion order, and FingGroup returns the first one that matches, so
 * order settles ties. Results are memoized per key in dictionaries, so groups added after a key
 * was first checked may not change that key's answer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melteria.Logger.Model;

namespace Melteria.Logger.Logic
{

    public class LogFilter : ILogFilter
    {

        /// <summary>
        /// Maps tag or stack-trace text to its matched group. Empty results are stored too, so a
        /// miss is remembered. GetGroupByTag and GetGroupByStackTrace both use it, keyed by the raw
        /// string.
        /// </summary>
        private Dictionary<string, string> _tagGroupCache = new Dictionary<string, string>();
        /// <summary>
        /// Maps a sender object to its group. Only successful matches are stored, so an unmatched
        /// sender is re-scanned on every call.
        /// </summary>
        private Dictionary<object, string> _objectGroupCache = new Dictionary<object, string>();
        /// <summary>
        /// Maps a sender object to its CanSendLog verdict, including false.
        /// </summary>
        private Dictionary<object, bool> _objectKeyGroupCache = new Dictionary<object, bool>();
        /// <summary>
        /// Maps tag or stack-trace text to a send verdict; CanSendByTag and CanSendByStackTrace
        /// both use it.
        /// </summary>
        private Dictionary<string, bool> _stringKeyGroupCache = new Dictionary<string, bool>();
        /// <summary>
        /// Group names in the order they were added. Duplicates are kept, and the first match wins.
        /// </summary>
        private List<string> _groups = new List<string>();


        public LogFilter()
        {

        }

        /// <summary>
        /// Appends to the existing groups rather than replacing them. List.AddRange throws on a
        /// null list.
        /// </summary>
        public void AddTags(List<string> tags)
        {
            _groups.AddRange(tags);
        }

        /// <summary>
        /// True when the sender's type name contains any group name. The verdict is cached per
        /// sender object through Dictionary equality, so a null sender throws at the lookup.
        /// </summary>
        public bool CanSendLog(object objSendLog)
        {
            bool result = false;
            if (!_objectKeyGroupCache.TryGetValue(objSendLog, out result))
            {
                string group = GetGroupLogSender(objSendLog);
                result = !String.IsNullOrEmpty(group);
                _objectKeyGroupCache.Add(objSendLog, result);
            }
            return result;
        }

        public string GetGroupLogSender(object objSendLog)
        {
            string result = string.Empty;
            if (!_objectGroupCache.TryGetValue(objSendLog, out result))
            {
                // This is the full type name including the namespace. For example, a sender of
                // type Melteria.Game.Player matches group "Game" by substring.
                string senderTypeStr = objSendLog.GetType().ToString();
                // The substring test is case-sensitive.
                string group = FingGroup(x => { return senderTypeStr.Contains(x); });
                if (!string.IsNullOrEmpty(group))
                {
                    _objectGroupCache.Add(objSendLog, group);
                    result = group;
                }

            }
            return result;
        }

        /// <summary>
        /// Tries the tag, then the sender, then the stack trace, and stops at the first source that
        /// allows sending. A tag with no group still falls through to the sender check. StackTrace
        /// is dereferenced unconditionally, so it must be non-null.
        /// </summary>
        public bool CanSendByLogData(LogData logData)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(logData.Tag))
            {
                result = CanSendByTag(logData.Tag);
            }

            if (result)
            {
                return result;
            }

            if (logData.Sender != null)
            {
                result = CanSendLog(logData.Sender);
            }

            if (result)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(logData.StackTrace.GetStackTrace()))
            {
                result = CanSendByStackTrace(logData.StackTrace.GetStackTrace());
            }


            return result;
        }

        /// <summary>
        /// Uses the same precedence as CanSendByLogData and returns the first non-empty group, or
        /// an empty string when nothing matches. LogMediator calls this after CanSendByLogData, and
        /// both go through the same caches.
        /// </summary>
        public string GetGroupByLogData(LogData logData)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(logData.Tag))
            {
                result = GetGroupByTag(logData.Tag);
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            if (logData.Sender != null)
            {
                result = GetGroupLogSender(logData.Sender);
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            if (!string.IsNullOrEmpty(logData.StackTrace.GetStackTrace()))
            {
                result = GetGroupByStackTrace(logData.StackTrace.GetStackTrace());
            }

            return result;
        }

        public bool CanSendByTag(string tag)
        {
            bool result = false;
            if (!_stringKeyGroupCache.TryGetValue(tag, out result))
            {
                string group = GetGroupByTag(tag);
                result = !String.IsNullOrEmpty(group);

                _stringKeyGroupCache.Add(tag, result);
            }

            return result;
        }

        /// <summary>
        /// Matches the whole string, ignoring case. For example, tag "network" matches group
        /// "Network" but not "NetworkIO".
        /// </summary>
        public string GetGroupByTag(string needTag)
        {
            string result = string.Empty;
            if (!_tagGroupCache.TryGetValue(needTag, out result))
            {
                string group = FingGroup(x => { return x.Equals(needTag, StringComparison.OrdinalIgnoreCase); });
                _tagGroupCache.Add(needTag, group);
                result = group;
            }

            return result;
        }

        private string FindFroupByLogData(LogData logData)
        {
            string result = String.Empty;
            if (!string.IsNullOrEmpty(logData.Tag))
            {
                result = GetGroupByTag(logData.Tag);
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            if (logData.Sender != null)
            {
                result = GetGroupLogSender(logData.Sender);
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            if (!string.IsNullOrEmpty(logData.StackTrace.GetStackTrace()))
            {               
                result = GetGroupByStackTrace(logData.StackTrace.GetStackTrace());
            }

            return result;
        }

        /// <summary>
        /// The verdict is cached by the full stack-trace text, so identical traces are scanned only
        /// once.
        /// </summary>
        private bool CanSendByStackTrace(string stackTrace)
        {
            bool result = false;
            if (!_stringKeyGroupCache.TryGetValue(stackTrace, out result))
            {
                string group = GetGroupByStackTrace(stackTrace);
                result = !String.IsNullOrEmpty(group);

                _stringKeyGroupCache.Add(stackTrace, result);
            }

            return result;
        }

        private string GetGroupByStackTrace(string stackTrace)
        {
            string result = string.Empty;
            if (!_tagGroupCache.TryGetValue(stackTrace, out result))
            {
                // Matches when any group name appears anywhere in the trace. For example, a frame
                // in Melteria.Net.Client matches group "Net".
                string group = FingGroup(x => { return stackTrace.Contains(x); });
                _tagGroupCache.Add(stackTrace, group);
                result = group;
            }

            return result;
        }

        /// <summary>
        /// Scans the list in order and returns the first group that match accepts, or an empty
        /// string, which every caller treats as "no group".
        /// </summary>
        private string FingGroup(Predicate<string> match)
        {
            foreach (string group in _groups)
            {
                if (match(group))
                {
                    return group;
                }
            }

            return string.Empty;
        }

    }

}
