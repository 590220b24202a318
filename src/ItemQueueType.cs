/// <summary>
/// What a queued chain item asks GameChainController to do.
/// </summary>
public enum ItemQueueType
{
    BuildChain = 0,
    ProcessAll
}
