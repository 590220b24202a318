using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Infrastructure;
using Assets.SyleLin.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Assets.SyleLin.Engine
{
    /// <summary>
    /// Event package sent to dashboard
    /// </summary>
    [Serializable]
    public class UMDEvent : IUMDEvent
    {
        /// <summary>
        /// Only these serialized fields go into the JSON; _json and Length are left out and must be
        /// rebuilt after loading.
        /// </summary>
        [SerializeField] private string session_id;
        [SerializeField] private uint event_time;
        [SerializeField] private string event_type;
        [SerializeField] private string event_id;
        [SerializeField] private string signature;
        [SerializeField] private List<UMDEventParameter> parameters;

        /// <summary>
        /// Encrypted JSON representation of the serialized fields of this event.
        /// </summary>
        private byte[] _json;

        // Counter of created events. Used in "EventsPerSession"
        private static uint _eventsPerSession;

        /// <summary>
        /// Constructor
        /// </summary>
        public UMDEvent()
        {
            Parameters = new List<UMDEventParameter>();
            Length = new byte[4];
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UMDEvent(IUMDOptions options, String eventType, Dictionary<string, object> eventInfo)
        {
            SessionId = options.SessionId.ToString(CultureInfo.InvariantCulture);
            EventTime = UMDTools.SecondsFromUnixEra;
            EventType = eventType;
            // Each read of EventsPerSession increments the process-wide counter, so the first
            // event gets "0" and the next "1".
            EventId = EventsPerSession;
            Parameters = new List<UMDEventParameter>();
            Length = new byte[4];

            if (eventInfo != null)
            {
                foreach (KeyValuePair<string, object> entry in eventInfo)
                {
                    UMDEventParameter umdEventParameter = new UMDEventParameter(entry.Key, entry.Value);
                    Parameters.Add(umdEventParameter);
                }
            }

            // Signed after every other field is set and before UpdateJson, so the signature is
            // part of the encrypted JSON.
            Signature = UMDEventSign.Sign(options, this);

            UpdateJson();
        }

        public String SessionId
        {
            get { return session_id; }
            set { session_id = value; }
        }

        public uint EventTime
        {
            get { return event_time; }
            set { event_time = value; }
        }

        public String EventType
        {
            get { return event_type; }
            set { event_type = value; }
        }

        public String EventId
        {
            get { return event_id; }
            set { event_id = value; }
        }

        public String Signature
        {
            get { return signature; }
            set { signature = value; }
        }

        public List<UMDEventParameter> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public byte[] Json
        {
            get { return _json; }
            set { _json = value; }
        }

        public byte[] Length { get; set; }

        /// <summary>
        /// Updates event parameters using new dictionary
        /// </summary>
        public void UpdateParameters(Dictionary<string, object> newParams)
        {
            if (Parameters == null)
                Parameters = new List<UMDEventParameter>();

            foreach (KeyValuePair<string, object> entry in newParams)
            {
                string key = entry.Key;
                var value = entry.Value;
                // Keys match by exact string equality; an existing key has its value updated in
                // place, a new key is appended.
                var parameter = Parameters.Find(x => x.Key == key);
                if (parameter == null)
                {
                    UMDEventParameter umdEventParameter = new UMDEventParameter(key, value);
                    Parameters.Add(umdEventParameter);
                }
                else
                {
                    parameter.UpdateValue(value);
                }
            }

            UpdateJson();
        }

        /// <summary>
        /// Gets event parameter by its identifier
        /// </summary>
        public object GetValue(string key)
        {
            UMDEventParameter parameter = GetParameter(key);
            // Returns null both for a missing key and for a null value; ContainsKey tells them
            // apart.
            return parameter != null ? parameter.Value : null;
        }

        /// <summary>
        /// Checks presence of event parameter by its identifier
        /// </summary>
        public bool ContainsKey(string key)
        {
            UMDEventParameter parameter = GetParameter(key);
            return (parameter != null);
        }

        /// <summary>
        /// Update Json data from own non-static members
        /// and updates binary length of its json value.
        /// </summary>
        public void UpdateJson()
        {
            string content = JsonUtility.ToJson(this);
            Json = Encoding.UTF8.GetBytes(content);

            // While writting to file multiple packs contatenate,
            // so to be able to actually load every individual pack,
            // size of next pack is being written every time
            UMDCrypt.Crypt(ref _json);
            // Crypt works in place on the backing field, so the prefix counts the encrypted bytes,
            // which is what the file holds.
            int jsonByteCount = Json.Length;
            for (int idx = 0; idx < Length.Length; ++idx)
            {
                // Four bytes, most significant first: a 300-byte pack gives 00 00 01 2C.
                Length[idx] = (byte)(jsonByteCount >> (8 * (Length.Length - idx - 1)));
            }
        }

        /// <summary>
        /// Gets current event number of the session.
        /// </summary>
        private static string EventsPerSession
        {
            get
            {
                var count = _eventsPerSession; 
                _eventsPerSession++;

                // Invariant culture keeps the digits plain regardless of device locale.
                return count.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets parameter by key
        /// </summary>
        private UMDEventParameter GetParameter(string key)
        {
            UMDEventParameter parameter = Parameters.Find(x => (x.Key == key));
            return parameter;
        }
    }
}
