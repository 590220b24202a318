/*
 * Stores a queue item's kind and chain number, which only Init can set because both property
 * setters are private.
 */
using UnityEngine;

public class ChainControllerQueueItem : IChainControllerQueueItem
{

    public void Init(ItemQueueType itemType, int chainType)
    {
        ItemType = itemType;
        ChainType = chainType;
    }

    /// <summary>
    /// ChainType keeps its earlier value here, so on a new item it stays 0.
    /// </summary>
    public void Init(ItemQueueType itemType)
    {
        ItemType = itemType;
    }

    public ItemQueueType ItemType
    {
        get; private set;
    }

    public int ChainType
    {
        get; private set;
    }
}
