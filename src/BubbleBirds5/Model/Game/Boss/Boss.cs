/*
 * Holds a boss's hit points, colour count and three spawn tables, read from and written to level
 * JSON on top of the base element keys. Init replaces the empty tables the constructor made with
 * ParseSpawn results, and ToJSON writes each table back through SpawnToJSON. Equality and hash
 * extend the base test of class and center with hit points and colour count, and leave the spawn
 * tables out.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;

namespace BubbleBirds5.Model.Game.Boss
{
    /// <summary>
    /// The boss of a level: seven cells, its hit points, how many colours it cycles through and
    /// the birds it spawns at each third of its health ("SpawnBirds1" to "SpawnBirds3", each
    /// {"AllBirds": [{"TypeBird", "ChanceSpawn"}]}).
    /// </summary>
    public class Boss : GameBoardElementBase
    {
        /// <summary>
        /// These empty tables let a Boss that never went through Init still be written, because
        /// SpawnToJSON walks AllBirds, which starts as an empty array.
        /// </summary>
        public Boss()
        {
            SpawnBirds1 = new DataBossSpawn();
            SpawnBirds2 = new DataBossSpawn();
            SpawnBirds3 = new DataBossSpawn();
        }

        /// <summary>
        /// Fixed at x7, so GetSelfCoordinates gives the center plus all six neighbours, seven cells
        /// in all.
        /// </summary>
        public override ElementSize Size
        {
            get { return ElementSize.x7; }
        }

        public int HealthPoints { get; private set; }
        public int MaxColor { get; private set; }
        public DataBossSpawn SpawnBirds1 { get; private set; }
        public DataBossSpawn SpawnBirds2 { get; private set; }
        public DataBossSpawn SpawnBirds3 { get; private set; }

        public override void Init(JSONObject obj)
        {
            base.Init(obj);
            // GetNumber yields a double and the cast truncates toward zero: 2.9 in the file
            // becomes 2.
            HealthPoints = (int) obj.GetNumber("HealthPoints");
            MaxColor = (int) obj.GetNumber("MaxColor");
            SpawnBirds1 = ParseSpawn(obj, "SpawnBirds1");
            SpawnBirds2 = ParseSpawn(obj, "SpawnBirds2");
            SpawnBirds3 = ParseSpawn(obj, "SpawnBirds3");
        }

        public override JSONObject ToJSON()
        {
            var json = base.ToJSON();
            json.Add("HealthPoints", HealthPoints);
            json.Add("MaxColor", MaxColor);
            json.Add("SpawnBirds1", SpawnToJSON(SpawnBirds1));
            json.Add("SpawnBirds2", SpawnToJSON(SpawnBirds2));
            json.Add("SpawnBirds3", SpawnToJSON(SpawnBirds3));
            return json;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;
            var other = obj as Boss;
            return other != null && other.HealthPoints == HealthPoints && other.MaxColor == MaxColor;
        }

        /// <summary>
        /// The fields folded in after the base hash are the same ones Equals compares, so equal
        /// bosses get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ HealthPoints;
            hashCode = (hashCode * 397) ^ MaxColor;
            return hashCode;
        }

        private static DataBossSpawn ParseSpawn(JSONObject obj, string key)
        {
            var spawn = new DataBossSpawn();
            // A missing key gives an empty table, with no error.
            if (!obj.ContainsKey(key))
            {
                return spawn;
            }

            var birds = new List<DataBossSpawnBird>();
            foreach (JSONValue value in obj.GetObject(key).GetArray("AllBirds"))
            {
                // Each entry is read as an object, and its name and chance are copied as given.
                birds.Add(new DataBossSpawnBird
                {
                    TypeBird = value.Obj.GetString("TypeBird"),
                    ChanceSpawn = (float) value.Obj.GetNumber("ChanceSpawn")
                });
            }
            spawn.AllBirds = birds.ToArray();
            return spawn;
        }

        private static JSONObject SpawnToJSON(DataBossSpawn spawn)
        {
            var birds = new JSONArray();
            // Every table is written, even an empty one, so a boss read without "SpawnBirds2" is
            // saved with "SpawnBirds2": {"AllBirds": []}.
            foreach (DataBossSpawnBird bird in spawn.AllBirds)
            {
                var birdJson = new JSONObject();
                birdJson.Add("TypeBird", bird.TypeBird);
                birdJson.Add("ChanceSpawn", bird.ChanceSpawn);
                birds.Add(birdJson);
            }
            var json = new JSONObject();
            json.Add("AllBirds", birds);
            return json;
        }
    }
}
