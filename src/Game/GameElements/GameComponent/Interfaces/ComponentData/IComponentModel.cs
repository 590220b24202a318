/*
 * Component model built by Init from JSON text. It holds its type, a settable message and state,
 * and animator params, and returns typed params through GetParams<T>. It also has Reset and
 * ResetComponentMessage methods.
 */
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent.Interfaces.ComponentData {
    public interface IComponentModel {
        void Init(string modelJson);

        GameComponentType ComponentType { get; }
        GameComponentMessage ComponentMessage { get; set; }
        void ResetComponentMessage();
        GameComponentState ComponentState { get; set; }
        IComponentAnimatorParams AnimatorParams { get; set; }
        T GetParams<T>() where T : IComponentParams;
        void Reset();
    }
}
