/*
 * Reads a sarcophagus component's required boolean initial state from its params JSON.
 * ComponentModel creates it for Sarcophagus mods that carry ModParams.
 */
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Boomlagoon.JSON;

namespace Game.GameElements.GameComponent.Sarcophagus
{
    public class SarcophagusParams : IComponentParams
    {
        /// <summary>
        /// Public field set only by Init; it stays false until a successful Init.
        /// </summary>
        public bool InitialState;

        public void Init(JSONObject paramsObject)
        {
            // A null object or a missing SarcInitState key throws. A value of the wrong JSON type
            // fails in GetBoolean and is rethrown with the params text.
            if (paramsObject != null && paramsObject.ContainsKey(GameComponentConsts.SarcInitStateKey))
            {
                try
                {
                    InitialState = paramsObject.GetBoolean(GameComponentConsts.SarcInitStateKey);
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
    }
}
