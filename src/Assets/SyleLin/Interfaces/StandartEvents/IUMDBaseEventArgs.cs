/*
 * Empty marker interface the event argument sets derive from, so IUMD.LogEvent(eventType,
 * mdEventArgs) can accept any of them.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDBaseEventArgs
    {
    }
}
