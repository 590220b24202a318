/*
 * Component params filled in by Init from a JSONObject.
 */
using Boomlagoon.JSON;

namespace Game.GameElements.GameComponent.Interfaces.ComponentData {
    public interface IComponentParams {
        void Init(JSONObject paramsJson);
    }
}
