/*
 * Message handler bound to a component's view and model by Init; ProcessComponentMessage takes
 * callbacks for animation start and completion.
 */
using System;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent.Interfaces.Logic {
    public interface IMessageProcessor {
        void Init(IComponentView view, IComponentModel model);
        void SetComponentMessage(GameComponentMessage message);
        void ProcessComponentMessage(Action animationStart, Action animationComplete);
    }
}
