/*
 * Builds event packages in one step: a dictionary of standard fields is filled from the base
 * parameters, caller parameters are merged over it, and the result is wrapped with identity values
 * from the package options.
 */
using System;
using System.Collections.Generic;
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.Interfaces;
using UnityEngine;

namespace Assets.SyleLin.Engine
{
    public static class UMDEventPacketService
    {
        /// <summary>
        /// Keys are fixed snake_case strings stored as object keys, so custom string keys with the
        /// same text match them during the merge.
        /// </summary>
        private static Dictionary<object, object> CreateBaseEventParateterDict(
            string eventType,
            IUMDEventPackageBaseParameters baseParameters
            )
        {
            var umdBaseEventParameters = new Dictionary<object, object>
            {
                { "event_type", eventType },
                { "schema_id", baseParameters.SchemaId },
                { "timestamp", baseParameters.Timestamp },
                { "app_id", baseParameters.AppId },
                { "version", baseParameters.AppVersion },
                { "platform", baseParameters.PlatformId },
                { "user_id", baseParameters.UserId },
                { "device_id", baseParameters.DeviceId },
                { "test", baseParameters.Test }
            };

            return umdBaseEventParameters;
        }
        /// <summary>
        /// Caller values take precedence: a key equal to a base key, such as "timestamp",
        /// overwrites it and any other key is added; null custom parameters leave the base set as
        /// it is.
        /// </summary>
        private static void AddCustomParameters(Dictionary<object, object> eventParameters, Dictionary<string, object> customParameters)
        {
            if (customParameters != null)
            {
                foreach (var customParameter in customParameters)
                {
                    if (eventParameters.ContainsKey(customParameter.Key))
                    {
                        eventParameters[customParameter.Key] = customParameter.Value;
                    }
                    else
                    {
                        eventParameters.Add(customParameter.Key, customParameter.Value);
                    }
                }
            }
        }

        public static UMDEventPackage CreateEventPackage(string eventType, Dictionary<string, object> parameters, IUMDEventPackageOptions eventPackageOptions, IUMDEventPackageBaseParameters eventPackageBaseParameters)
        {
            // An empty event type fails the same way as a null one; only the custom parameter
            // dictionary may be null.
            if (string.IsNullOrEmpty(eventType))
            {
                throw new ArgumentNullException("eventType");
            }

            if (eventPackageOptions == null)
            {
                throw new ArgumentNullException("eventPackageOptions");
            }

            if (eventPackageBaseParameters == null)
            {
                throw new ArgumentNullException("eventPackageBaseParameters");
            }
            
            var eventParameters = CreateBaseEventParateterDict(eventType, eventPackageBaseParameters);
            AddCustomParameters(eventParameters, parameters);

            // The merged dictionary becomes EventParams, while the package's own identity fields
            // come from the options, not from these base parameters.
            return new UMDEventPackage(eventPackageOptions, eventParameters);
        }
    }
}
