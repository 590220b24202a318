/*
 * Holds the data of one game component: its type, the pending message, its lifecycle state, the
 * animator params and the type-specific params. Init reads the ModType string from JSON and sets
 * the type. For chain links, chain locks and sarcophagi it also parses the optional ModParams
 * object into the matching params class. ComponentController reads and writes this model, and the
 * message processor changes ComponentMessage during message handling.
 */
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Boomlagoon.JSON;
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent
{
    public class ComponentModel : IComponentModel
    {
        private GameComponentType _componentType;
        private GameComponentMessage _componentMessage;
        /// <summary>
        /// Starts as Disabled; only a successful Init of a known type or an explicit assignment
        /// makes the component Active.
        /// </summary>
        private GameComponentState _componentState = GameComponentState.Disabled;

        private IComponentAnimatorParams _animatorParams;
        private IComponentParams _componentParams;

        public ComponentModel()
        { }

        public GameComponentType ComponentType
        {
            get { return _componentType; }
            // Set only inside Init, from the ModType string.
            private set { _componentType = value; }
        }
        
        public GameComponentMessage ComponentMessage
        {
            get { return _componentMessage; }
            // Public setter because message processors store the escalated message here and
            // ComponentController clears it to None.
            set { _componentMessage = value; }
        }
        
        public GameComponentState ComponentState
        {
            get { return _componentState; }
            set { _componentState = value; }
        }
        
        public IComponentAnimatorParams AnimatorParams
        {
            get { return _animatorParams; }
            set { _animatorParams = value; }  
        }

        public void Init(string modelJson)
        {
            try
            {
                JSONObject jsonObject = JSONObject.Parse(modelJson);
                // A JSON object without ModTypeKey changes nothing, so the type, state and params
                // keep their previous values and no error is raised.
                if (jsonObject != null)
                {
                    if (jsonObject.ContainsKey(GameComponentConsts.ModTypeKey))
                    {
                        string typeStr = jsonObject.GetString(GameComponentConsts.ModTypeKey);
                        switch (typeStr)
                        {
                            // The lower-case and capitalised cloud keys both map to Cloud. A cloud
                            // has no params object to parse.
                            case GameComponentConsts.ObsoleteCloudKey:
                            case GameComponentConsts.CloudKey:
                                ComponentType = GameComponentType.Cloud;
                                _componentState = GameComponentState.Active;
                                break;
                            case GameComponentConsts.ChainLinkKey:
                                {
                                    ComponentType = GameComponentType.ChainLink;
                                    _componentState = GameComponentState.Active;
                                    // ModParams is optional for these types; without it
                                    // _componentParams is not replaced, so after Reset it stays
                                    // null.
                                    if(jsonObject.ContainsKey(GameComponentConsts.ModParamsKey))
                                    {
                                        _componentParams = new ChainLink.ChainLinkParams();
                                        _componentParams.Init(jsonObject.GetObject(GameComponentConsts.ModParamsKey));
                                    }
                                }
                                break;
                            case GameComponentConsts.ChainLockKey:
                                {
                                    ComponentType = GameComponentType.ChainLock;
                                    _componentState = GameComponentState.Active;
                                    if (jsonObject.ContainsKey(GameComponentConsts.ModParamsKey))
                                    {
                                        _componentParams = new ChainLock.ChainLockParams();
                                        _componentParams.Init(jsonObject.GetObject(GameComponentConsts.ModParamsKey));
                                    }
                                }
                                break;
                            case GameComponentConsts.SarcophagusKey:
                                {
                                    ComponentType = GameComponentType.Sarcophagus;
                                    _componentState = GameComponentState.Active;
                                    if (jsonObject.ContainsKey(GameComponentConsts.ModParamsKey))
                                    {
                                        _componentParams = new Sarcophagus.SarcophagusParams();
                                        _componentParams.Init(jsonObject.GetObject(GameComponentConsts.ModParamsKey));
                                    }
                                }
                                break;
                            default:
                                // Unknown type strings throw. The catch below wraps this exception
                                // along with parse errors and params Init errors.
                                throw new System.Exception("Unsupported mod type");
                        }
                        
                    }
                    
                }
                else
                {
                    throw new System.Exception("Unable to parse component model json");
                }
            }
            catch(System.Exception e)
            {
                // Every failure reaches the caller as one Exception whose message holds the inner
                // error and the full model JSON.
                throw new System.Exception(string.Format("Unable to parse component model json {0}, {1}", e, modelJson));
            }

        }

        public void ResetComponentMessage()
        {
            _componentMessage = GameComponentMessage.None;
        }

        /// <summary>
        /// A direct cast: asking for a params type that does not match what Init created throws
        /// InvalidCastException.
        /// </summary>
        public T GetParams<T>() where T : IComponentParams
        {
            return (T)_componentParams;
        }
        
        /// <summary>
        /// Returns the model to the state it has before Init, except the component type, which is
        /// left as it was.
        /// </summary>
        public void Reset()
        {
            _componentMessage = GameComponentMessage.None;
            _componentState = GameComponentState.Disabled;
            _animatorParams = null;
            _componentParams = null;
        }
    }
}
