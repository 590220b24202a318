/*
 * Kinds of value a serializable field may hold: string, bool, float, JSON array or JSON object.
 */
namespace CalveVel.Profile {
	public enum SerializibaleType {
		String,
		Bool,
		Float,
		JSONArray,
		JSONObject
	}
}
