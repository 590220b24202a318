/*
 * Event message naming a chest ID, posted by ChestManager when a new chest is registered.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Chests.Events
{
  public class ChestRegisterMessage: EventMessageBase
  {
    public string ChestID;

    public ChestRegisterMessage(string chestID)
    {
      ChestID = chestID;
    }
  }
}
