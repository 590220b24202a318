/*
 * Profile operations; Get is zero and is therefore the default value.
 */
namespace Melteria.XsfClient.Modules.Profile
{
    public enum OperationType
    {
        Get = 0,
        Set,
        Inc,
        Dec,
        Push,
        Remove,
    }
}
