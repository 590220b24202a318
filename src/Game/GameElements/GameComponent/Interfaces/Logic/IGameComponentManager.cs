/*
 * Manager of an element's components: Init reads a JSON array of modifiers for a GameElementBase,
 * and components are looked up by type. BroadcastMessage and ProcessMesage handle messages across
 * the components.
 */
using Boomlagoon.JSON;
using BubbleBirds5.Game;

namespace Game.GameElements.GameComponent.Interfaces.Logic {
    public interface IGameComponentManager {
        void Init(JSONArray modsJsonArray, GameElementBase gameElement);
        int GetActiveComponentsCount();

        GameComponentState GetComponentState(GameComponentType componentType);
        IComponentController GetComponent(GameComponentType componentType);
        void SetComponent(JSONObject modJsonObject, GameElementBase gameElement);

        void BroadcastMessage(GameComponentMessage message);

        void ProcessMesage();

        void Reset();
    }
}
