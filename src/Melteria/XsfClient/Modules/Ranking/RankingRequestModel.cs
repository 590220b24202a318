/*
 * Holds the level numbers and the player count it is given, and writes them as the two fields of
 * the ranking request body.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.Ranking
{
    /// <summary>
    /// Asks for the top players of each level, e.g. {"levels":[1,2],"players":10}.
    /// </summary>
    public class RankingRequestModel : XsfRequestModel
    {
        private readonly IEnumerable<int> _levels;
        private readonly int _players;

        public RankingRequestModel(IEnumerable<int> levels, int players)
        {
            _levels = levels;
            _players = players;
        }

        protected override JSONObject ToJson()
        {
            var json = new JSONObject();
            // The level sequence is written as a JSON array.
            json.AddField(Strings.LEVELS_KEY, _levels);
            json.AddField(Strings.PLAYERS_KEY, _players);
            return json;
        }
    }
}
