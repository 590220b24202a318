/*
 * Event key for invites; changing it does not change the equal value in DoConsts.
 */
namespace CalveVel.Helpers.XSF.ClientModules.Invite
{
    internal static class InviteConsts
    {
        public const string EVENT_KEY = "event";
    }
}
