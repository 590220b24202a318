/*
 * Provides the base board element. It stores its grid position, type and state, owns a per-type
 * dictionary of attached modifier components, and exposes collider and visibility switches. Init
 * must run first: it sets coordinates, type and default state and caches the visibility checker.
 * Modifier queries return None or null for absent types, so callers can ask about any modifier
 * without checking first. An active, unopened sarcophagus makes Type report BirdMetal, while
 * ActualType keeps the type given to Init. Reset resets each modifier and empties the dictionary,
 * so modifiers must be added again after pooling.
 */
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Settings;
using Game.GameElements.GameComponent;
using Game.GameElements.GameElement.Components;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Serialized per-layer group of renderers and components; the whole array is handed to the
    /// GameplaySettings layer setter.
    /// </summary>
    [Serializable]
    public class Tk2DSpriteArray
    {
        public int Offset;
        public tk2dSprite[] Sprites;
        public ParticleSystemRenderer[] Paricle;
        public tk2dTextMesh[] Text;
        public Spine.Unity.SkeletonAnimation[] SpineAnim;
        public GameComponentBase[] Components;
    }

    public class GameElementBase : MonoBehaviour, IGameElement
    {
        [SerializeField]
        protected Tk2DSpriteArray[] SprLayersArray;

        [SerializeField]
        protected CircleCollider2D[] _birdColliders;

        /// <summary>
        /// Created lazily by AddModifier, so it stays null for elements that never receive a
        /// modifier; every reader checks for null first.
        /// </summary>
        private Dictionary<GameComponentType, IGameComponent> _components;

        private CheckVisibleObject _visibleManager;
        private ElementType _type;
        /// <summary>
        /// Holds the type given to Init; LockElementType changes only _type, so this keeps the
        /// original value.
        /// </summary>
        private ElementType _initialType;

        private bool _isAutoReturnToPool = true;

        public virtual ElementSize Size { get; protected set; }
        public ElementState State { get; set; }
        public GameBoardPoint Center { get; private set; }

        public ElementType Type
        {
            get
            {
                // While a sarcophagus is active and not opened, the element reads as BirdMetal.
                // For example, a BirdSimple in a closed sarcophagus returns BirdMetal here, but
                // ActualType still returns BirdSimple.
                if (GetModifierState(GameComponentType.Sarcophagus) == GameComponentState.Active &&
                    (!(GetModifier(GameComponentType.Sarcophagus) as SarcophagusComponent).IsOpened))
                {
                    return ElementType.BirdMetal;
                }
                return _type;
            }
            // Both fields take the value, so ActualType matches the stored type until
            // LockElementType overwrites _type.
            private set { _initialType = _type = value; }
        }

        public ElementType ActualType
        {
            get { return _initialType; }
        }

        public int ChainPackId { get; set; }
        public bool IsAutoReturnToPool
        {
            get { return _isAutoReturnToPool; }
            protected set { _isAutoReturnToPool = value; }
        }

        public bool IsColliderEnable
        {
            get
            {
                if (_birdColliders != null)
                {
                    // True only when every collider is enabled; an empty array and a null array
                    // both return true.
                    return _birdColliders.All(birdCollider => birdCollider.enabled);
                }
                return true;
            }
            set
            {
                if (_birdColliders != null)
                {
                    foreach (var birdCollider in _birdColliders)
                    {
                        birdCollider.enabled = value;
                    }
                }
            }
        }

        public bool IsColliderTrigger
        {
            get
            {
                if (_birdColliders != null)
                {
                    // As with IsColliderEnable, an empty or null collider array reads as true.
                    return _birdColliders.All(birdCollider => birdCollider.isTrigger);
                }
                return true;
            }
            set
            {
                if (_birdColliders != null)
                {
                    foreach (var birdCollider in _birdColliders)
                    {
                        birdCollider.isTrigger = value;
                    }
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                // Prefers the cached CheckVisibleObject. Without one, the element counts as
                // visible when its world y is at or below the top bound, so anything above the top
                // edge counts as hidden.
                if (_visibleManager != null) return _visibleManager.IsVisible;
                return transform.position.y <= GameUtils.Instance.GetTopBound();
            }
        }

        public virtual void Init(GameBoardPoint elementCoordinates, ElementType type, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            Center = elementCoordinates;
            Type = type;
            State = ElementState.Default;
            ChainPackId = 0;
            // Coordinates are passed as X for row and Y for column.
            SetLayer(elementCoordinates.X, elementCoordinates.Y);
            // The visibility component is looked up once and kept across pooled reuse.
            if (_visibleManager == null)
            {
                _visibleManager = GetComponent<CheckVisibleObject>();
            }
        }

        public virtual void SetLayer(int row, int col)
        {
            GameplaySettings.Game.SetLayer(SprLayersArray, row, col);
        }

        public virtual void SetModifierState(GameComponentType componentType, GameComponentState state)
        {
            if (_components != null && _components.ContainsKey(componentType))
            {
                // Types with no attached modifier are ignored silently.
                _components[componentType].ChangeState(state);
            }
        }

        public virtual void SetModifiersState(GameComponentType[] componentTypes, GameComponentState state)
        {
            for (int i = 0, count = componentTypes.Length; i < count; ++i)
            {
                SetModifierState(componentTypes[i], state);
            }
        }

        public virtual void Reset()
        {
            IsAutoReturnToPool = true;
            // Auto-return is restored and modifiers are cleared, so a pooled element starts with
            // no components.
            ResetModifiers();
        }

        public void ResetModifiers()
        {
            if (_components != null)
            {
                foreach (var component in _components)
                {
                    component.Value.Reset();
                }
                // Clearing after resetting means each modifier must be re-added through
                // AddModifier when the element is reused.
                _components.Clear();
            }
        }
        
        public GameComponentState GetModifierState(GameComponentType componentType)
        {
            if (_components != null && _components.ContainsKey(componentType))
            {
                return _components[componentType].State;
            }
            // None signals that no modifier of that type is attached.
            return GameComponentState.None;
        }

        public IGameComponent GetModifier(GameComponentType componentType)
        {
            IGameComponent component = null;
            if (_components != null && _components.ContainsKey(componentType))
            {
                component = _components[componentType];
            }

            return component;
        }

        public void AddModifier(GameComponentType type, IGameComponent component)
        {
            if (_components == null)
            {
                _components = new Dictionary<GameComponentType, IGameComponent>();
            }
            // A second component for the same type is ignored; the first one added stays.
            if (!_components.ContainsKey(type))
            {
                _components.Add(type, component);
            }
        }

        public void LockElementType()
        {
            // Copies the current effective type into _type. While a sarcophagus is closed this
            // freezes BirdMetal, so Type keeps returning it after the sarcophagus opens;
            // ActualType is unchanged.
            _type = Type;
        }

        // helper method for collider search implement
        [ContextMenu("FindCollider")]
        private void FindColliderHelper()
        {
            // Editor context-menu helper; passing true includes inactive children when collecting
            // colliders.
            _birdColliders = GetComponentsInChildren<CircleCollider2D>(true);
        }
    }
}
