/*
 * Carries the level hashes the client already has, plus the key under which the sync request
 * groups them in its JSON body.
 */
using System.Collections.Generic;

namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class LevelsDataRequestModel
    {
        public readonly string SelectionKey;
        public readonly IEnumerable<LevelInfo> Hashes;

        public LevelsDataRequestModel(string selectionKey, IEnumerable<LevelInfo> hashes)
        {
            SelectionKey = selectionKey;
            Hashes = hashes;
        }
    }
}
