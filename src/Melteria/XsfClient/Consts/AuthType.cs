/*
 * Identifies how the client is authorized; None is zero, so an unset AuthType defaults to it.
 */
namespace Melteria.XsfClient.Consts
{
    public enum AuthType
    {
        None = 0,
        Anonymous = 1,
        Facebook = 2,
    }
}
