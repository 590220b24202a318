/*
 * Keeps at most one component controller per component type for a game element and builds them
 * from the element's JSON list of mods. SetComponent maps the ModType string to a component type.
 * On the first sight of a type it creates the matching processor, a new tk2d sprite object under
 * the element, an effects animator and a controller. Every time, it then initialises that
 * controller with the mod's JSON. The remaining methods query state or fan calls out to every
 * controller. BroadcastMessage stores a message, ProcessMesage plays it, and Reset clears each
 * controller while leaving them in the dictionary for reuse.
 */
using System.Collections.Generic;
using Game.GameElements.GameComponent.Interfaces.Logic;
using Boomlagoon.JSON;
using Game.GameElements.GameComponent.Interfaces.View;
using BubbleBirds5.Game;
using UnityEngine;
using BubbleBirds5.Model.Game;
using CalveVel.Helpers.Singleton;

namespace Game.GameElements.GameComponent
{
    public class ComponentsManager : IGameComponentManager
    {
        /// <summary>
        /// Keyed by type, so two mods that map to the same type share one controller.
        /// </summary>
        private Dictionary<GameComponentType, IComponentController> _componentsDictionary;

        public ComponentsManager()
        { }
        
        /// <summary>
        /// Creates the dictionary on first use and keeps it across calls, so controllers from
        /// earlier calls survive. A null array only ensures the dictionary exists.
        /// </summary>
        public void Init(JSONArray modsJsonArray, GameElementBase gameElement)
        {
            if (_componentsDictionary == null)
            {
                _componentsDictionary = new Dictionary<GameComponentType, IComponentController>();
            }

            if (modsJsonArray != null)
            {
                foreach (JSONValue modValue in modsJsonArray)
                {
                    SetComponent(modValue.Obj, gameElement);
                }
            }
        }

        /// <summary>
        /// Needs Init to have run, because it uses the dictionary without a null check. A mod
        /// object without ModTypeKey is skipped silently.
        /// </summary>
        public void SetComponent(JSONObject modJsonObject, GameElementBase gameElement)
        {
            try
            {
                if (modJsonObject.ContainsKey(GameComponentConsts.ModTypeKey))
                {
                    GameComponentType componentType;
                    string typeStr = modJsonObject.GetString(GameComponentConsts.ModTypeKey);
                    switch (typeStr)
                    {
                        case GameComponentConsts.ObsoleteCloudKey:
                        case GameComponentConsts.CloudKey:
                            componentType = GameComponentType.Cloud;
                            break;
                        case GameComponentConsts.ChainLinkKey:
                            componentType = GameComponentType.ChainLink;
                            break;
                        case GameComponentConsts.ChainLockKey:
                            componentType = GameComponentType.ChainLock;
                            break;
                        case GameComponentConsts.SarcophagusKey:
                            componentType = GameComponentType.Sarcophagus;
                            break;
                        default:
                            throw new System.Exception("Unsupported mod type");
                    }

                    // With duplicates, for example a "cloud" mod followed by a "Cloud" mod, only
                    // the first creates a controller. Both entries still run the Init call below,
                    // so the last one's JSON ends up in the model.
                    if (!_componentsDictionary.ContainsKey(componentType))
                    {
                        IMessageProcessor msgProc;
                        IComponentSprite compSprite;
                        IComponentAnimator compAnimator;

                        switch (componentType)
                        {
                            case GameComponentType.ChainLink:
                                msgProc = new ChainLink.ChainLinkMessageProcessor();
                                compSprite = CreateTk2dSprtite(gameElement.transform, "ChainLink", "ChainLinkSprite");
                                compAnimator = new ComponentEffectsAnimator(Singleton<GameElementEffects>.Instance);
                                break;
                            case GameComponentType.ChainLock:
                                msgProc = new ChainLock.ChainLockMessageProcessor();
                                compSprite = CreateTk2dSprtite(gameElement.transform, "ChainLock", "ChainLockSprite");
                                compAnimator = new ComponentEffectsAnimator(Singleton<GameElementEffects>.Instance);
                                break;
                            case GameComponentType.Sarcophagus:
                                msgProc = new Sarcophagus.SarcophagusProcessor();
                                compSprite = CreateTk2dSprtite(gameElement.transform, "Sarcophagus", "Sarcophagus");
                                compAnimator = new ComponentEffectsAnimator(Singleton<GameElementEffects>.Instance);
                                break;
                            case GameComponentType.Cloud:
                                msgProc = new Cloud.CloudMessageProcessor();
                                compSprite = CreateTk2dSprtite(gameElement.transform, "Cloud", "CloudSprite");
                                compAnimator = new ComponentEffectsAnimator(Singleton<GameElementEffects>.Instance);
                                break;
                            default:
                                throw new System.Exception(string.Format("Unable to create component of type {0}", componentType));
                        }

                        ComponentController compController = new ComponentController();
                        ComponentControllerParams controllerParams 
                            = new ComponentControllerParams(msgProc, compSprite, compAnimator, new EffectsAnimatorParams(Singleton<GameUtils>.Instance.PointToCoords(gameElement.Center), null));
                        compController.Create(controllerParams);
                        _componentsDictionary.Add(componentType, compController);
                    }
                    
                    // Runs for both new and existing controllers, so calling SetComponent again
                    // for a known type reloads its model from the new JSON.
                    _componentsDictionary[componentType].Init(modJsonObject.ToString());
                }
            }
            catch (System.Exception e)
            {
                // Errors from type mapping, creation and model Init are all wrapped with the mod
                // JSON; a null mod object also fails inside the try and is wrapped.
                throw new System.Exception(string.Format("Unable to process component model json {0}, {1}", e, modJsonObject));
            }
        }

        public GameComponentState GetComponentState(GameComponentType componentType)
        {
            if (_componentsDictionary != null && _componentsDictionary.ContainsKey(componentType))
                return _componentsDictionary[componentType].GetComponentState();
            
            // None, rather than Disabled, tells callers that no component of that type was ever
            // created.
            return GameComponentState.None;
        }
        
        public IComponentController GetComponent(GameComponentType componentType)
        {
            if (_componentsDictionary != null && _componentsDictionary.ContainsKey(componentType))
                return _componentsDictionary[componentType];
            
            return null;
        }

        /// <summary>
        /// Builds two GameObjects: a container named after the component, parented to the element,
        /// and a child that carries the tk2dSprite. The adapter wraps that tk2dSprite.
        /// </summary>
        private ComponentTk2DSprite CreateTk2dSprtite(Transform gameElementTransform, string componentObjectName, string spriteObjectName)
        {
            GameObject cloudObj = new GameObject(componentObjectName);
            cloudObj.transform.parent = gameElementTransform;
            GameObject spriteObj = new GameObject(spriteObjectName);
            spriteObj.transform.parent = cloudObj.transform;
            
            ComponentTk2DSprite componentSprite = new ComponentTk2DSprite();
            componentSprite.Init(spriteObj.AddComponent<tk2dSprite>());
            return componentSprite;
        }

        /// <summary>
        /// Counts controllers whose state is Active. Controllers that were reset, or initialised
        /// with another state, are excluded even though they remain in the dictionary.
        /// </summary>
        public int GetActiveComponentsCount()
        {
            int res = 0;
            if (_componentsDictionary != null)
            {
                foreach (var keyValue in _componentsDictionary)
                {
                    if (keyValue.Value.GetComponentState() == GameComponentState.Active)
                        res++;
                }
            }

            return res;
        }

        /// <summary>
        /// Each controller's processor keeps the higher of its stored message and this one, so
        /// broadcasting never downgrades a pending message.
        /// </summary>
        public void BroadcastMessage(GameComponentMessage message)
        {
            if (_componentsDictionary != null)
            {
                foreach (var keyValue in _componentsDictionary)
                {
                    keyValue.Value.SetComponentMessage(message);
                }
            }
        }

        /// <summary>
        /// Controllers with no pending message return without doing anything, so calling this when
        /// nothing has been broadcast has no effect.
        /// </summary>
        public void ProcessMesage()
        {
            if (_componentsDictionary != null)
            {
                foreach (var keyValue in _componentsDictionary)
                {
                    keyValue.Value.ProcessComponentMessage();
                }
            }
        }

        public void Reset()
        {
            if (_componentsDictionary != null)
            {
                foreach (var keyValue in _componentsDictionary)
                {
                    keyValue.Value.Reset();
                }
            }
        }
    }
}
