/*
 * Declares the base offer event and the change event OfferData reports, which carries a property
 * name and a value.
 */
using BubbleBirds5.Events;

namespace CalveVel.Profile
{
    public class OfferEvent : EventBase
    {
    }

    public class OfferChange : OfferEvent
    {
        public object val;
        public string serializedPropertyName = string.Empty;
    }
}
