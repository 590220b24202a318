/*
 * Represents one analytics event as it is queued, saved and sent: identity numbers copied from the
 * package options, a retry count and a Unix-seconds send time read by the sender's backoff check,
 * an optional checksum, and the event's parameter dictionary.
 */
using System.Collections.Generic;
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Engine.Protocol;
using UnityEngine;

namespace Assets.SyleLin.Engine
{
    public class UMDEventPackage : IUMDEventPackageMD20
    {
        public UMDEventPackage()
        {
            
        }
        /// <summary>
        /// Copies the identity fields from the options and keeps the given dictionary as
        /// EventParams; RepeatNum and Sendtime stay 0, so a new package passes the backoff check at
        /// once.
        /// </summary>
        public UMDEventPackage(IUMDEventPackageOptions eventPackageOptions, Dictionary<object, object> eventParams)
        {
            AppId = eventPackageOptions.AppId;
            Platform = eventPackageOptions.Platform;
            SessionId = eventPackageOptions.SessionId;
            UserHash = eventPackageOptions.UserHash;
            DeviceHash = eventPackageOptions.DeviceHash;
            EventId = eventPackageOptions.EventId;
            EventParams = eventParams;
        }

        public string AppId { get; set; }
        public string Platform { get; set; }
        public uint? Checksum { get; set; }
        public uint EventId { get; set; }
        public uint RepeatNum { get; set; }
        public uint SessionId { get; set; }
        public uint UserHash { get; set; }
        public uint DeviceHash { get; set; }
        public int Sendtime { get; set; }
        public Dictionary<object, object> EventParams { get; set; }
    }
}
