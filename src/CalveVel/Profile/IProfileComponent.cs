/*
 * Declares a profile component that loads from a JSON string or object and is advanced through
 * Update with a DateTime. ComponentTypeEnum tags the kind of each component, and that tag can be
 * changed after creation.
 */
using System;
using Boomlagoon.JSON;

namespace CalveVel.Profile {
	public enum ComponentTypeEnum {
		Default,
		Serializibale,
		SerializibaleLocal,
		OFFERS_COMPONENT,
		TIME_COMPONENT
	}

	public interface IProfileComponent {
		/// <summary>
		/// Handlers receive the component itself, then a string and an int.
		/// </summary>
		event Action<IProfileComponent, string, int> OnDeltaPropertyChanged;
		ProfileEntity Profile { get; }
		string Name { get; }
		ComponentTypeEnum ComponentType { get; set; }
		void Init(string profileJson);
		void Init(JSONObject profileObj);
		/// <summary>
		/// Writes into the JSONObject the caller passes in instead of returning a new one.
		/// </summary>
		void ToJSON(JSONObject obj);

		void Update(DateTime currentDateTime);
	}
}
