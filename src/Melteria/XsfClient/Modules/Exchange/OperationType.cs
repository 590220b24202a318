/*
 * Kinds of exchange operation, numbered from zero in the order they are declared.
 */
namespace Melteria.XsfClient.Modules.Exchange
{
    public enum OperationType
    {
        Beg = 0,
        ModestBeg,
        Donate,
        Ignore,
        Grant,
        ClearGrants,
        Recall,
    }
}
