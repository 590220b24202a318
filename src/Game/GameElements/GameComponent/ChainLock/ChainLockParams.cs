/*
 * Reads a chain-lock component's list of link positions from a JSON array under the LinksArray
 * key. ComponentModel creates this object when a ChainLock mod carries params, and GetChainLinks
 * returns the parsed points in array order.
 */
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using BubbleBirds5.Model.Game;
using Boomlagoon.JSON;

namespace Game.GameElements.GameComponent.ChainLock
{
    public class ChainLockParams : IComponentParams
    {
        private GameBoardPoint[] _chainLinks;

        public ChainLockParams()
        { }
        
        public void Init(JSONObject paramsObject)
        {
            // A null object or a missing LinksArray key throws; an empty array is accepted and
            // gives a zero-length result.
            if (paramsObject != null && paramsObject.ContainsKey(GameComponentConsts.LinksArrayKey))
            {
                try
                {
                    JSONArray jarr = paramsObject.GetArray(GameComponentConsts.LinksArrayKey);
                    int count = jarr.Length;
                    _chainLinks = new GameBoardPoint[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Each array element must be a JSON object that GameBoardPoint.Parse
                        // accepts; the first failure aborts the loop and is rethrown below.
                        _chainLinks[i] = GameBoardPoint.Parse(jarr[i].Obj);
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception(string.Format("Unable to parse ChainLockParams - {0}. Init string {1}", e, paramsObject));
                }
            }
            else
            {
                throw new System.Exception(string.Format("Unable to parse ChainLockParams. Init string {0}", paramsObject));
            }
        }

        public GameBoardPoint[] GetChainLinks()
        {
            // Returns the stored array itself, so changes made by a caller are seen by every other
            // holder of this params object.
            return _chainLinks;
        }
    }
}
