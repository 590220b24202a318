/*
 * Event message carrying the current ruby count and its change, read by CollectRuby.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.Chests
{
  public class RubyChangeEventMessage: EventMessageBase
  {
    public int Count;
    public int Delta;

    public RubyChangeEventMessage(int count, int delta)
    {
      Count = count;
      Delta = delta;
    }
  }
}
