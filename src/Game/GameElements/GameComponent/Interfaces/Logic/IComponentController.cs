/*
 * Controller for one game component: Create takes optional params, and Init takes model JSON and a
 * starting state that defaults to Active. A message is set and then processed, and callbacks can
 * be registered for when processing starts and completes.
 */
using System;

namespace Game.GameElements.GameComponent.Interfaces.Logic {
    public interface IComponentController {
        void Create(IComponentControllerParams controllerParams = null);
        void Init(string componentModelString, GameComponentState initialState = GameComponentState.Active);

        GameComponentType GetComponentType();
        GameComponentState GetComponentState();
        GameComponentMessage GetComponentMessage();
        void SetComponentMessage(GameComponentMessage message);
        void ProcessComponentMessage();

        void SetMessageProcessStartCallback(Action<GameComponentMessage> startCallback);
        void SetMessageProcessCompleteCallback(Action<GameComponentMessage> completeCallback);

        void Reset();
    }
}
