using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.SyleLin.Engine
{
    [Serializable]
    public class UMDPackage : IUMDPackage
    {
        [SerializeField]
        int is_test;
        [SerializeField]
        string app_id;
        [SerializeField]
        string platform;
        [SerializeField]
        string version;
        [SerializeField]
        string lib_version;
        [SerializeField]
        string appsflyer_id;
        [SerializeField]
        string device_id;
        [SerializeField]
        string user_id;
        [SerializeField]
        uint send_time;
        [SerializeField]
        uint repeat_num;
        [SerializeField]
        uint install_time;
        /// <summary>
        /// Unity serialization needs the concrete UMDEvent type, so IUMDEvent items are stored as
        /// UMDEvent.
        /// </summary>
        [SerializeField]
        List<UMDEvent> events; // kind of dirty hack, but Unity serialization works not well with List<IUMDEvent>


        public UMDPackage()
        {
            Events = new List<UMDEvent>(); // another dirty hack
        }

        /// <summary>
        /// Package to send on server.
        /// </summary>
        /// <param name="options">Any class which contains app related properties.</param>
        /// <param name="incomingEvents">List of events to send.</param>
        public UMDPackage(IUMDOptions options, List<IUMDEvent> incomingEvents)
        {
            Events = new List<UMDEvent>(); // another dirty hack
            Init(options, incomingEvents);
            // A fresh package starts at zero attempts; PrepareToSend raises it to 1 before the
            // first send.
            RepeatNum = 0;
        }

        /// <summary>
        /// Shows if it is test build. Probably depricated <see cref="IUMDOptions.DebugBuild"/>.
        /// </summary>
        public int IsTest { get => is_test; private set => is_test = value; }
        /// <summary>
        /// Primary affiliate service unique application's id. Eg facebookId, appstoreId.
        /// </summary>
        public string AppId { get => app_id; private set => app_id = value; }
        /// <summary>
        /// Platform where the application is installed.
        /// </summary>
        public string PlatformId { get => platform; private set => platform = value; }
        /// <summary>
        /// Application's version.
        /// </summary>
        public string AppVersion { get => version; private set => version = value; }
        /// <summary>
        /// Dashboard's version.
        /// </summary>
        public string LibVersion { get => lib_version; private set => lib_version = value; }
        /// <summary>
        /// Secondary affiliate service unique user's id.
        /// </summary>
        public string AppsFlyerId { get => appsflyer_id; private set => appsflyer_id = value; }
        /// <summary>
        /// User's device unique id.
        /// </summary>
        public string DeviceHash { get => device_id; private set => device_id = value; }
        /// <summary>
        /// User's account unique id.
        /// </summary>
        public string UserHash { get => user_id; private set => user_id = value; }
        /// <summary>
        /// Timestamp of sending request.
        /// </summary>
        public uint SendTime { get => send_time; private set => send_time = value; }
        /// <summary>
        /// Number of current attempt to send the package.
        /// </summary>
        public uint RepeatNum { get => repeat_num; private set => repeat_num = value; }
        /// <summary>
        /// Timestamp of application first installation in user's device.
        /// </summary>
        public uint InstallTime { get => install_time; private set => install_time = value; }
        /// <summary>
        /// Collection of events that have happened.
        /// </summary>
        public List<UMDEvent> Events { get => events; private set => events = value; }


        /// <summary>
        /// Refills all fields from the options and events but leaves RepeatNum as it is.
        /// </summary>
        public void Update(IUMDOptions options, List<IUMDEvent> incomingEvents) => Init(options, incomingEvents);

        /// <summary>
        /// Call before each send attempt: stamps the current Unix seconds and counts the attempt.
        /// </summary>
        public void PrepareToSend()
        {
            SendTime = UMDTools.SecondsFromUnixEra;
            RepeatNum++;
        }

        /// <summary>
        /// Resets timing and attempt count and empties the event list, keeping the app and device
        /// fields.
        /// </summary>
        public void Clear()
        {
            SendTime = 0;
            RepeatNum = 0;
            Events.Clear();
        }

        private void Init(IUMDOptions options, List<IUMDEvent> incomingEvents)
        {
            IsTest = options.DebugBuild ? 1 : 0;
            AppId = options.AppId;
            PlatformId = options.PlatformId;
            AppVersion = options.AppVersion;
            LibVersion = options.LibVersion;
            AppsFlyerId = options.AppsFlyerId;
            DeviceHash = options.DeviceId;
            UserHash = options.UserId;
            // SendTime is set here too and is overwritten by PrepareToSend just before sending.
            SendTime = UMDTools.SecondsFromUnixEra;
            InstallTime = options.InstallTime;
            // Every incoming event must really be a UMDEvent, or the cast throws
            // InvalidCastException.
            Events = incomingEvents.Select(x => (UMDEvent)x).ToList(); // another dirty hack
        }
    }
}
