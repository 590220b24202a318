/*
 * Declares one chain: an id set by Init, a stored element callback, and a list of board points
 * that can be read or replaced whole.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Game;

namespace BubbleBirds5.Model.Game
{
    public interface IGameChainItem
    {
        int ItemId { get; }
        Action<GameElementBase> StoredCallback { get; }
        void Init(int itemId);
        void SetStoredCallback(Action<GameElementBase> storedCallback);
        List<GameBoardPoint> GetChain();
        void SetChain(List<GameBoardPoint> newChain);
    }
}
