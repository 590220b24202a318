/*
 * Stores a level's progress on the map: stars, points and attempts on top of the base state and
 * element ID. ToJSON writes the base keys and the short keys ("level", "stars", "points",
 * "attemps") into one object. Init reads both sets back when the object is created through
 * MapElementProgress.Parse. The static Parse here reads only the short keys and derives the state
 * from the stars.
 */
using Assets.Scripts.CardsScreen.DataBase;
using System.Text;
using Boomlagoon.JSON;
using Facebook.Unity;

namespace BubbleBirds5.Model.Map
{
    public class LevelElementProgress: MapElementProgress
    {
        /// <summary>
        /// Attempts is 0 here, unlike the other constructor's default of 1.
        /// </summary>
        public LevelElementProgress() : this(string.Empty, 0, 0, 0)
        {
        }

        public LevelElementProgress(string levelID, int stars, int points, int attemps = 1)
        {
            MapElementID = levelID;
            Stars = stars;
            Points = points;
            Attempts = attemps;
        }

        public int Stars { get;  set; }
        public int Points { get;  set; }
        public int Attempts { get; set; }

        public static new LevelElementProgress Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        /// <summary>
        /// Reads only the short keys, which do not include State, so the state is inferred: any
        /// star means Finished, zero stars means Opened.
        /// </summary>
        public static new LevelElementProgress Parse(JSONObject obj)
        {
            LevelElementProgress levelProgress = new LevelElementProgress();
            levelProgress.MapElementID = obj.GetString("level");
            levelProgress.Stars = (int)obj.GetNumber("stars");
            levelProgress.Points = (int)obj.GetNumber("points");
            levelProgress.Attempts = (int)obj.GetNumber("attemps");
            levelProgress.State = levelProgress.Stars > 0 ? MapElementProgressState.Finished : MapElementProgressState.Opened;

            return levelProgress;
        }

        /// <summary>
        /// Used by MapElementProgress.Parse: the base keys, then the short keys ToJSON writes.
        /// </summary>
        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            Stars = (int)obj.GetNumber("stars");
            Points = (int)obj.GetNumber("points");
            Attempts = (int)obj.GetNumber("attemps");
        }
        public override IMapElementProgress Clone()
        {
            // The constructor does not set State, so it is copied separately.
            LevelElementProgress clonePrpogress = new LevelElementProgress(MapElementID, Stars, Points, Attempts)
            {
                State = this.State
            };

            return clonePrpogress;
        }

        /// <summary>
        /// The result holds MapElementID twice, under "MapElement" and under "level", so either
        /// parser can read it.
        /// </summary>
        public override JSONObject ToJSON()
        {
            JSONObject jsonObj = base.ToJSON();
            jsonObj = ToShortJSON(jsonObj);
            
            return jsonObj;
        }

        public JSONObject ToShortJSON(JSONObject obj = null)
        {
            JSONObject jsonObj = obj ?? new JSONObject();

            jsonObj.Add("level", MapElementID);
            jsonObj.Add("stars", Stars);
            jsonObj.Add("points", Points);
            jsonObj.Add("attemps", Attempts);

            return jsonObj;
        }
    }

}
