/*
 * Declares offer-specific data that parses from JSON and writes back to it. It can merge with
 * other data and clone itself. Its owner gives it an OfferEvent events manager and a change
 * callback.
 */
using System;
using Boomlagoon.JSON;

using BubbleBirds5.Events;

using CalveVel.Profile;

namespace CalveVel.Profile {
	public interface ISpecificOfferDataBase {
		void ParseData(JSONObject objSpecificData);
		JSONObject ToJSON();
		void Merge(ISpecificOfferDataBase otherData);
		ISpecificOfferDataBase Clone();
		void SetEventsManager(EventsManager<OfferEvent> eventsManager);
		void SetChangeItemCallback(Action onChange);
	}
}
