/*
 * Holds a version string and converts it to and from a JSON object with a single "version" key;
 * ToString returns that JSON text.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

namespace CalveVel.BundleVersion
{
    public class BundleVersion
    {
        public BundleVersion(string version)
        {
            Version = version;
        }

        private BundleVersion()
        {
        }

        #region Properties

        public string Version { get; private set; }

        /// <summary>
        /// Each access builds a new instance holding "unknown".
        /// </summary>
        public static BundleVersion Empty
        {
            get
            {
                return new BundleVersion("unknown");
            }
        }

        #endregion
        #region Static Methods

        public static BundleVersion Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        public static BundleVersion Parse(JSONObject obj)
        {
            // The private constructor sets nothing, so JSON without a "version" key yields an
            // instance whose Version is null rather than "unknown".
            var container = new BundleVersion();

            if (obj.ContainsKey("version"))
                container.Version = obj.GetString("version");

            return container;
        }

        #endregion
        #region Overloaded Methods

        public JSONObject ToJSON()
        {
            var json = new JSONObject();
            json.Add("version", Version);

            return json;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        #endregion
    }
}
