/*
 * Fetches the power-up data file as a string through XSFHttpManager and, on an OK response, parses
 * it into PowerUpsContainer. Parse errors are logged and keep the earlier container, and non-OK
 * responses are ignored.
 */
using System;
using BubbleBirds5.Model.PowerUps;
using UnityEngine;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Controller
{
    /// <summary>
    /// Контроллер для численных бонусов (монети, жизни, бустеры и тд)
    /// </summary>
    public class PowerupsController : PermanentSingleton<PowerupsController>
    {
        private const string POWERUPS_FILE_NAME = "PowerUps.json";

        private PowerUpsContainer PowerUpsContainer { get; set; }

        /// <summary>
        /// Загрузка данных о бустах
        /// </summary>
        public void LoadPowerUps(Action callback = null)
        {
            // The optional callback is handed to GetFileAsString together with the response
            // handler; it is not invoked here.
            XSFHttpManager.Instance.GetFileAsString(POWERUPS_FILE_NAME, LoadResponseCallback, callback);
        }

        private void LoadResponseCallback(HttpResult httpResult)
        {
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    PowerUpsContainer = PowerUpsContainer.Parse(httpResult.ResponseString);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
