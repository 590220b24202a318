/// <summary>
/// Exposes what a queued chain item asks for, and its integer chain type.
/// </summary>
public interface IChainControllerQueueItem
{
    ItemQueueType ItemType { get; }
    int ChainType { get; }
}
