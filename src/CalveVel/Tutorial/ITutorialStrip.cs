/*
 * Declares a tutorial text item tied to a level id, loaded from a JSONObject, written back and
 * cloned, with a show mode of Always, Once or None.
 */
using Boomlagoon.JSON;

namespace CalveVel.Tutorial {
    public enum TutorialShowType {
        Always,
        Once,
        None
    }
    public interface ITutorialStrip {
        string ID { get; }
        string LevelID { get; }
        string Text { get; }

        void Init( JSONObject obj );
        JSONObject ToJSON();
        ITutorialStrip Clone();

    }

}
