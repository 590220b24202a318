/*
 * Map element contract, initialized from JSON text or a parsed object and saved back with ToJSON.
 */
namespace BubbleBirds5.Model.Map {
    public interface IMapElement {
        void Init(string json);
        void Init(Boomlagoon.JSON.JSONObject jsonObject);

        int Number { get; set; }
        string ID { get; set; }

        int NumIdLevel { get; }

        Boomlagoon.JSON.JSONObject ToJSON();
    }
}
