/*
 * Builds the level sync body, one field named by the selection key. That field holds an array of
 * single-entry objects, each mapping a level identifier to its SHA-1 hash. LevelInfo is the
 * identifier-and-hash pair that feeds it.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class LevelsSyncRequestModel : AppSpecifiedRequestModel
    {
        private readonly LevelsDataRequestModel _levelsData;
        
        public LevelsSyncRequestModel(LevelsDataRequestModel model, string appName) : base(appName)
        {
            _levelsData = model;
        }

        protected override JSONObject GetJson()
        {
            var json = new JSONObject();
            var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            
            // For example, selection key "levels" with two levels gives {"levels": [{"l1": "h1"},
            // {"l2": "h2"}]}, one object per level in enumeration order.
            foreach (var lvl in _levelsData.Hashes)
            {
                var lvlJson = new JSONObject();
                lvlJson.AddField(lvl.Identifier, lvl.SHA1Hash);
                jsonArray.Add(lvlJson);
            }

            json.AddField(_levelsData.SelectionKey, jsonArray);

            return json;
        }
    }
    
    /// <summary>
    /// Identifier and hash of one level the client holds.
    /// </summary>
    public class LevelInfo
    {
        public LevelInfo(string identifier, string sha1Hash)
        {
            Identifier = identifier;
            SHA1Hash = sha1Hash;
        }

        public string Identifier { get; private set; }

        public string SHA1Hash { get; private set; }
    }
}
