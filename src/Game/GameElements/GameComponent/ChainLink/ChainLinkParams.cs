/*
 * Reads the parameters of a chain-link component from a JSON object: the lock centre point, an
 * integer link angle and an optional next-link point. It also keeps the raw JSON text.
 * ComponentModel creates it when a ChainLink mod carries a params object, and the getters expose
 * the parsed values afterwards.
 */
using BubbleBirds5.Model.Game;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Boomlagoon.JSON;

namespace Game.GameElements.GameComponent.ChainLink
{
    /// <summary>
    /// Holds parsed chain-link data; every getter returns only what the last successful Init
    /// stored.
    /// </summary>
    public class ChainLinkParams : IComponentParams
    {
        private GameBoardPoint _chainLockCenter;
        private int _chainLinkAngle;
        private GameBoardPoint _nextLinkPoint;
        /// <summary>
        /// Raw text of the params object, saved so it can be read back unchanged through
        /// GetInitJson.
        /// </summary>
        private string _initJson;

        public ChainLinkParams()
        { }

        public void Init(JSONObject paramsObject)
        {
            // Both LockCenter and LinkAngle are required. A null object, or one missing either
            // key, goes straight to the else branch and throws.
            if(paramsObject != null && paramsObject.ContainsKey(GameComponentConsts.LockCenterKey)
                && paramsObject.ContainsKey(GameComponentConsts.LinkAngleKey))
            {
                // Saved before parsing, so the text is recorded even when one of the later Parse
                // calls throws.
                _initJson = paramsObject.ToString();
                try
                {
                    _chainLockCenter = GameBoardPoint.Parse(paramsObject.GetObject(GameComponentConsts.LockCenterKey));
                    // The JSON number is cast to int, which truncates toward zero: 45.7 becomes 45
                    // and -45.7 becomes -45.
                    _chainLinkAngle = (int)paramsObject.GetNumber(GameComponentConsts.LinkAngleKey);
                    // NextLink is optional; when it is absent, _nextLinkPoint keeps whatever value
                    // it already had.
                    if(paramsObject.ContainsKey(GameComponentConsts.NextLinkKey))
                    {
                        _nextLinkPoint = GameBoardPoint.Parse(paramsObject.GetObject(GameComponentConsts.NextLinkKey));
                    }
                }
                catch(System.Exception e)
                {
                    // Any parse failure is rethrown as a plain Exception whose message holds the
                    // inner exception text and the params JSON.
                    throw new System.Exception(string.Format("Unable to parse ChainLinkParams - {0}. Init string {1}", e, paramsObject));
                }
            }
            else
            {
                throw new System.Exception(string.Format("Unable to parse ChainLinkParams. Init string {0}", paramsObject));
            }
        }

        public GameBoardPoint ChainLockCenter()
        {
            return _chainLockCenter;
        }

        public int GetLinkAngle()
        {
            return _chainLinkAngle;
        }
        
        public GameBoardPoint GetNextLink()
        {
            return _nextLinkPoint;
        }
        
        public string GetInitJson()
        {
            return _initJson;
        }

    }
}
