/*
 * Time display formats: all parts, days, hours or a short localized form.
 */
namespace CalveVel.Helpers.Time
{
    public enum TimeFormat
    {
        All,
        Days,
        Hours,
        ShortLocalize
    }
}
