/*
 * Per-map-element progress with JSON load and save, a settable state, a Clone copy and a level
 * number lookup.
 */
namespace BubbleBirds5.Model.Map {
    public interface IMapElementProgress {
        MapElementProgressState State { get; set; }
        string MapElementID { get; }

        void Init(string str);
        void Init(Boomlagoon.JSON.JSONObject obj);
        Boomlagoon.JSON.JSONObject ToJSON();

        IMapElementProgress Clone();
        int GetLevelNumber();
    }
}
