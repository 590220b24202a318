// Stand-in for the Infinario SDK's Infinario class: builds each event and update with the SDK's own commands and logs them; sends nothing.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Infinario.Commands;
using UnityEngine;

namespace Infinario
{
    /// <summary>
    /// SessionStatus, SetSenderPause and ForseUnpause only log here, where the SDK acts on its
    /// session and sending state.
    /// </summary>
    public class Infinario
    {
        private static Infinario _instance;

        private readonly Dictionary<string, object> _customerIds = new Dictionary<string, object>();
        private string _projectToken;

        public static Infinario GetInstance()
        {
            if (_instance == null)
                _instance = new Infinario();
            return _instance;
        }

        public void Initialize(string projectToken)
        {
            _projectToken = projectToken;
            Debug.Log("[Infinario stand-in] Initialize");
        }

        public void Identify(string customerId)
        {
            _customerIds["registered"] = customerId;
            Debug.LogFormat("[Infinario stand-in] Identify({0})", customerId);
        }

        public void Track(string type, Dictionary<string, object> properties = null, double timestamp = double.NaN)
        {
            Send(new TrackCommand(type, properties, timestamp, _projectToken, new Dictionary<string, object>(_customerIds)));
        }

        public void TrackSessionStart(Dictionary<string, object> properties = null)
        {
            Track("session_start", properties);
        }

        public void TrackSessionEnd(Dictionary<string, object> properties = null)
        {
            Track("session_end", properties);
        }

        public void Update(Dictionary<string, object> properties)
        {
            Send(new UpdateCommand(properties, _projectToken, new Dictionary<string, object>(_customerIds)));
        }

        public void SessionStatus(bool status)
        {
            Debug.LogFormat("[Infinario stand-in] SessionStatus({0})", status);
        }

        public void SetSenderPause(bool pause)
        {
            Debug.LogFormat("[Infinario stand-in] SetSenderPause({0})", pause);
        }

        public void ForseUnpause()
        {
            Debug.Log("[Infinario stand-in] ForseUnpause");
        }

        private static void Send(Command command)
        {
            Debug.LogFormat("[Infinario stand-in] {0}", Describe(command.Execute()));
        }

        private static string Describe(object value)
        {
            var dictionary = value as IDictionary;
            if (dictionary == null)
                return value == null ? "null" : value.ToString();

            var text = new StringBuilder("{");
            foreach (DictionaryEntry entry in dictionary)
            {
                if (text.Length > 1)
                    text.Append(", ");
                text.Append(entry.Key).Append('=').Append(Describe(entry.Value));
            }
            return text.Append('}').ToString();
        }
    }
}
