/*
 * Parses a JSON object's powerUps array into a list of PowerUp objects, recording each entry's
 * prices in PowerUp's shared tables along the way.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.PowerUps
{
    public class PowerUpsContainer
    {
        #region Const

        const string POWER_UPS_KEY = "powerUps";

        #endregion

        #region Ctors

        public PowerUpsContainer(IEnumerable<PowerUp> powerUps)
        {
            // Copies the given sequence into a new list, so later changes to the source do not
            // affect the container.
            PowerUps = new List<PowerUp>(powerUps);
        }

        #endregion

        #region Props

        public List<PowerUp> PowerUps { get; private set; }

        #endregion

        public static PowerUpsContainer Parse(string str)
        {
            var jsonObj = JSONObject.Parse(str);
            return Parse(jsonObj);
        }

        public static PowerUpsContainer Parse(JSONObject obj)
        {
            // Returns null, not an empty container, when the powerUps key is missing or the array
            // has no entries; every element is parsed with parcePrice set.
            PowerUpsContainer powerUpsContainer = null;

            if (obj.ContainsKey(POWER_UPS_KEY))
            {
                var powerUpsJSONArr = obj.GetArray(POWER_UPS_KEY);
                var powerUps = new List<PowerUp>();
                foreach (var powerUpValue in powerUpsJSONArr)
                {
                    var powerUp = PowerUp.Parse(powerUpValue.Obj, true);

                    if (powerUp != null)
                    {
                        powerUps.Add(powerUp);
                    }
                }

                if (powerUps.Count > 0)
                {
                    powerUpsContainer = new PowerUpsContainer(powerUps);
                }
            }

            return powerUpsContainer;
        }
    }
}
