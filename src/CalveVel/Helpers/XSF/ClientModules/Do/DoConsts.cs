/*
 * Holds the event key; InviteConsts and PurchValConsts each keep their own copy with the same
 * value.
 */
namespace CalveVel.Helpers.XSF.ClientModules.Do
{
    internal static class DoConsts
    {
        public const string EVENT_KEY = "event";
    }
}
