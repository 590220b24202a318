/*
 * Parses the ranking reply into a dictionary of LevelRanking keyed by level number. The levels
 * field of the reply is an object keyed by level number. Each level's top array becomes a list of
 * RankingPlayer entries, and the player's own place and value come from separate fields of that
 * level.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules.Ranking
{
    /// <summary>
    /// The table of each level asked for: its top players and the player's own place and value.
    /// </summary>
    public class RankingResponseModel : XsfAnswerModel
    {
        public IDictionary<int, LevelRanking> Levels { get; private set; }

        protected override void InitFromJson(JSONObject json)
        {
            Levels = new Dictionary<int, LevelRanking>();
            var levels = json[Strings.LEVELS_KEY];
            // The keys and list collections run in parallel: keys[i] is the level number as text,
            // and list[i] is that level's table.
            for (var i = 0; i < levels.keys.Count; i++)
            {
                var level = levels.list[i];
                var top = new List<RankingPlayer>();
                var topJson = level[Strings.TOP_KEY];
                for (var p = 0; p < topJson.Count; p++)
                {
                    var player = topJson[p];
                    top.Add(new RankingPlayer(player[Strings.UID_KEY].str, player[Strings.NAME_KEY].str, player["points"].i));
                }

                // The key text is parsed to an int, so "3" becomes 3, and a non-numeric key makes
                // int.Parse throw. The place is read as a long and cast to int, while the value
                // stays a long.
                Levels.Add(int.Parse(levels.keys[i]), new LevelRanking(top, (int) level[Strings.MY_PLACE_KEY].i, level[Strings.MY_VALUE_KEY].i));
            }
        }

        /// <summary>
        /// One level's table: the top players in reply order, then the player's own place and
        /// value.
        /// </summary>
        public class LevelRanking
        {
            public LevelRanking(IList<RankingPlayer> top, int myPlace, long myValue)
            {
                Top = top;
                MyPlace = myPlace;
                MyValue = myValue;
            }

            public IList<RankingPlayer> Top { get; private set; }
            public int MyPlace { get; private set; }
            public long MyValue { get; private set; }
        }

        /// <summary>
        /// One row of a level's top list, with points kept as a long.
        /// </summary>
        public class RankingPlayer
        {
            public RankingPlayer(string uid, string name, long points)
            {
                Uid = uid;
                Name = name;
                Points = points;
            }

            public string Uid { get; private set; }
            public string Name { get; private set; }
            public long Points { get; private set; }
        }
    }
}
