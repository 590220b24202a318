/*
 * Declares a condition parameter that round-trips through JSON and can merge another parameter
 * into itself.
 */
using UnityEngine;

using BubbleBirds5.Events;

using Boomlagoon.JSON;

namespace CalveVel.Profile {
	public interface IConditionParam {
		JSONObject ToJSON();
		void ParseJSON(JSONObject jsonData);
		void Merge(IConditionParam otherParam);
	}
}
