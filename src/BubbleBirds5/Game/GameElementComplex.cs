/*
 * Places and wires a board element that covers several cells. Init sets the size from the cell
 * count, positions one collider per cell relative to the centre, and attaches optional chain-link
 * and cloud components per cell. Elements with more than three cells skip the centre cell in the
 * loop, so collider and component arrays are indexed by a separate counter. AnimChangeModif passes
 * a cloud or chain-link state change to every present component of that kind but gives the
 * completion callback only to the first, so stateChanged fires once. Other component types
 * complete at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameElement;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Model.Game;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class GameElementComplex : GameElementAnimated
    {
        #region PROPERTIES
        [SerializeField]
        private GameElementCollider[] _colliders;

        [SerializeField]
        private CloudComponent[] _cloudComponents;

        private ChainComponent[] _chainComponents;
        #endregion
        #region FIELDS
        private IEnumerable<GameBoardPoint> _elementCoordinates;
        #endregion

        #region INIT
        /// <summary>
        /// Size becomes x7 above three cells and x3 for two or three, and is otherwise left as the
        /// base set it. _colliders and _cloudComponents need an entry for each cell the loop
        /// processes, which is six for a seven-cell element.
        /// </summary>
        public void Init(GameBoardPoint elementCenter, IEnumerable<GameBoardPoint> elementCoordinates, ElementType type, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            base.Init(elementCenter, type, modifiers);

            _elementCoordinates = elementCoordinates;

            int cIndex = 0;
            int elementCoordinatesCount = _elementCoordinates.Count();
            bool setCloudPosition = false;

            if (elementCoordinatesCount > 3)
            {
                Size = ElementSize.x7;
            }
            else if (elementCoordinatesCount > 1)
            {
                Size = ElementSize.x3;
            }

            bool hasCloud = false;
            bool hasChainLink = false;
            if (modifiers != null)
            {
                hasCloud = modifiers.ContainsKey(GameComponentType.Cloud);
                hasChainLink = modifiers.ContainsKey(GameComponentType.ChainLink);
            }

            for (int i = 0; i < elementCoordinatesCount; ++i)
            {
                GameBoardPoint p = _elementCoordinates.ElementAt(i);
                // The centre of a seven-cell element gets no collider or per-cell component from
                // this loop.
                if (Equals(p, elementCenter) && elementCoordinatesCount > 3)
                {
                    continue;
                }

                // X acts as the row: y drops by one bird height per row, while x shifts a full
                // cell per column, with the sign flipped by the centre row's parity, and a further
                // half cell on odd row differences. For example, centre (4,2) and cell (4,3) give
                // x = 1 * CellWidth * -1 = -CellWidth and y = 0.
                _colliders[cIndex].gameObject.transform.localPosition = new Vector3((p.Y - elementCenter.Y) * GameConsts.CellWidth * (2 * (elementCenter.X % 2) - 1) -
                    GameConsts.CellWidth / 2f * (Math.Abs(p.X - elementCenter.X) % 2),
                    (elementCenter.X - p.X) * Singleton<GameUtils>.Instance.GetBirdDy(), 0);

                if (_chainComponents != null && _chainComponents.Length > (cIndex) && _chainComponents[cIndex] != null)
                {
                    if (hasChainLink)
                    {
                        AddModifier(GameComponentType.ChainLink, _chainComponents[cIndex]);
                        _chainComponents[cIndex].SetCenterOffset(p.X, p.Y);
                        _chainComponents[cIndex].Init(GameComponentType.ChainLink, GameComponentState.Active, modifiers[GameComponentType.ChainLink]);
                    }
                }

                if (_cloudComponents[cIndex] != null)
                {
                    if (!setCloudPosition)
                    {
                        // Only the first cloud registers the callback that hides the sprite
                        // container while the cloud reports true.
                        _cloudComponents[cIndex].SetStateChangeCallback(res =>
                        {
                            if (SpriteContainer != null)
                            {
                                SpriteContainer.SetActive(!res);
                            }
                        });
                        setCloudPosition = true;
                    }

                    // Placed after the collider moves, so the cloud takes the collider's updated
                    // world position.
                    _cloudComponents[cIndex].transform.position = new Vector2(_colliders[cIndex].gameObject.transform.position.x, _colliders[cIndex].gameObject.transform.position.y);
                    _cloudComponents[cIndex].SetCenterOffset(p.X, p.Y);
                    _cloudComponents[cIndex].Init(GameComponentType.Cloud, hasCloud ? GameComponentState.Active : GameComponentState.Disabled, null);
                    AddModifier(GameComponentType.Cloud, _cloudComponents[cIndex]);
                }

                // Stores the cell on the collider so a collision reports which cell was struck.
                _colliders[cIndex].Center = _elementCoordinates.ElementAt(i);

                ++cIndex;
            }

            if (Size == ElementSize.x7)
            {
                // For x7 elements the last cloud component is also initialised with the same cloud
                // state, though it is not added as a modifier here.
                _cloudComponents[_cloudComponents.Length - 1].Init(GameComponentType.Cloud, hasCloud ? GameComponentState.Active : GameComponentState.Disabled, null);
            }

            SetLayer(elementCenter.X, elementCenter.Y);
        }
        #endregion

        #region PUBLIC_METHODS
        public IEnumerable<GameBoardPoint> GetSelfCoordinates()
        {
            return _elementCoordinates;
        }
        #endregion

        #region OVERRIDE_METHODS
        /// <summary>
        /// Every component of the given type changes state, but only the first non-null one carries
        /// completeAction, so a null stateChanged is tolerated and the callback runs once.
        /// </summary>
        protected override void AnimChangeModif(GameComponentType componentType, GameComponentState state, Action<GameElementBase> stateChanged)
        {
            Action completeAction = () =>
            {
                if (stateChanged != null)
                {
                    stateChanged(this);
                }
            };

            Action callback = null;
            bool isFirst = false;
            if (componentType == GameComponentType.Cloud)
            {
                for (int i = 0; i < _cloudComponents.Length; ++i)
                {
                    CloudComponent cc = _cloudComponents[i];
                    if (cc != null)
                    {
                        if (!isFirst)
                        {
                            isFirst = true;
                            callback = completeAction;
                        }
                        else
                        {
                            callback = null;
                        }
                        cc.SetStateChangeCompleteCallback(callback);
                        cc.ChangeState(state);
                    }
                }
            }
            else if (componentType == GameComponentType.ChainLink)
            {
                for (int i = 0; i < _chainComponents.Length; ++i)
                {
                    ChainComponent cc = _chainComponents[i];
                    if (cc != null)
                    {
                        if (!isFirst)
                        {
                            isFirst = true;
                            callback = completeAction;
                        }
                        else
                        {
                            callback = null;
                        }
                        cc.SetStateChangeCompleteCallback(callback);
                        cc.ChangeState(state);
                    }
                }
            }
            else if (!isFirst)
            {
                completeAction();
            }
        }
        #endregion
    }
}
