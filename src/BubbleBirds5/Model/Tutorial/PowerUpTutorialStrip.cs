/*
 * A tutorial strip tied to one power-up type. It adds a powerup field to the base strip's JSON,
 * equality check and cloning.
 */
using BubbleBirds5.Model.PowerUps;
using Boomlagoon.JSON;
using CalveVel.Tutorial;

namespace BubbleBirds5.Model.Tutorial
{
    public class PowerUpTutorialStrip : TutorialStrip
    {
        public PowerUpType PowerUp { get; protected set; }

        public PowerUpTutorialStrip(string id, string levelID, PowerUpType powerUp)
            : base(id, levelID)
        {
            PowerUp = powerUp;
        }

        protected PowerUpTutorialStrip()
        {
        }

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            // Without a powerup key, the current PowerUp value is kept.
            if(obj.ContainsKey("powerup"))
            {
                int powerUp = (int)obj.GetNumber("powerup");
                PowerUp = (PowerUpType)powerUp;
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject obj = base.ToJSON();
            obj.Add("powerup", (int)PowerUp);
            return obj;
        }

        /// <summary>
        /// A strip of another class, or one with a different power-up, is unequal before the base
        /// fields are even compared.
        /// </summary>
        protected override bool Equals(ITutorialStrip other)
        {
            PowerUpTutorialStrip powerUpTutorialStrip = other as PowerUpTutorialStrip;
            if(powerUpTutorialStrip == null)
            {
                return false;
            }
            if(powerUpTutorialStrip.PowerUp != PowerUp)
            {
                return false;
            }
            return base.Equals(powerUpTutorialStrip);
        }

        public override ITutorialStrip Clone()
        {
            return new PowerUpTutorialStrip(ID, LevelID, PowerUp);
        }
    }
}
