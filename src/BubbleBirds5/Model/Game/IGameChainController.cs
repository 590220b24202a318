/*
 * Declares the owner of the chain utilities: it stores a callback per chain type, builds and
 * processes chains, and reports per pack whether the last action or all chains are done.
 */
using System;
using BubbleBirds5.Game;

namespace BubbleBirds5.Model.Game
{
    public interface IGameChainController
    {
        IGameChainUtils ChainUtils { get; }
        void Init();
        void StoreChainCallback(int chainType, Action<GameElementBase> storedCallback);
        void BuildChain(int chainType);
        void ProcessBirdChains();
        bool CheckLastAction(int packId, int chainType);
        bool AllChainsProcessed(int packId = -1);
        void Dispose();
    }
}
