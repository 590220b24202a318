/*
 * Anything that can write itself out as a Boomlagoon JSONObject.
 */
using Boomlagoon.JSON;

namespace BubbleBirds5.Serialize {
    public interface ISerialize {
        JSONObject ToJSON();
    }
}
