/*
 * A component whose state can be changed or reset, with a callback for when a state change
 * completes.
 */
using System;

namespace Game.GameElements.GameComponent.Interfaces.ComponentData
{
    public interface IGameComponent
    {
        GameComponentState State { get; }
        void ChangeState(GameComponentState newState);
        void Reset();
        void SetStateChangeCompleteCallback(Action stateChangeComplete);
    }
}
