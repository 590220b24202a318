/*
 * Base for the modifier components attached to board elements. It keeps each component's type,
 * state, parameters, sort order and cell offset, plus two notification slots. Subclasses implement
 * ChangeState and report through SendEventChangeState and SendEventChangeComplete, which reach
 * whatever callbacks the owner last set. Each setter replaces the previous callback instead of
 * adding to it.
 */
using System;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine;

[System.Serializable]
public abstract class GameComponentBase : MonoBehaviour, IGameComponent
{
    public int SortOrder { get { return _sortOrder; } }
    public int CenterOffsetX { get { return _centerOffsetX; } }
    public int CenterOffsetY { get { return _centerOffsetY; } }
    public virtual GameComponentState State { get { return _state; } protected set { _state = value; }}
    
    public virtual GameComponentType ComponentType { get { return _componentType; } protected set { _componentType = value; }}
    
    private IComponentParams _componentParams;
    private GameComponentType _componentType;
    private Action<bool> _stateChange;
    private event Action _stateChangeComplete;

    private int _sortOrder;
    private int _centerOffsetX;
    private int _centerOffsetY;
    private GameComponentState _state;
    
    /// <summary>
    /// This is a plain cast, so parameters of another type throw InvalidCastException.
    /// </summary>
    public virtual T GetParams<T>() where T : IComponentParams
    {
        return (T) _componentParams;
    }

    public virtual void SetParams(IComponentParams cParams)
    {
        _componentParams = cParams;
    }

    /// <summary>
    /// State is assigned through the virtual property, so a subclass override also sees the initial
    /// state.
    /// </summary>
    public virtual void Init(GameComponentType cType, GameComponentState initialState, IComponentParams componentParams)
    {
        _componentType = cType;
        State = initialState;
        _componentParams = componentParams;
    }

    public virtual void Reset()
    {
    }

    public virtual void SetLayer(int val)
    {
        _sortOrder = val;
    }

    public virtual void SetSpriteVisibility(bool isVisible)
    {
    }

    public void SetStateChangeCallback(Action<bool> stateChanged)
    {
        _stateChange = stateChanged;
    }

    public void SetStateChangeCompleteCallback(Action stateChangeComplete)
    {
        _stateChangeComplete = stateChangeComplete;
    }

    public void SendEventChangeState(bool val)
    {
        _stateChange?.Invoke(val);
    }

    public void SendEventChangeComplete()
    {
        _stateChangeComplete?.Invoke();
    }

    /// <summary>
    /// row is stored as the X offset and col as the Y offset.
    /// </summary>
    public void SetCenterOffset(int row, int col)
    {
        _centerOffsetX = row;
        _centerOffsetY = col;
    }

    public abstract void ChangeState(GameComponentState newState);
}
