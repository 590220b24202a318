/*
 * Holds one chain type's id, an optional stored callback, and its current list of board points.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;

public class GameChainItem : IGameChainItem {

    public int ItemId {get; private set;}
    public Action<GameElementBase> StoredCallback {get; private set;}

    private List<GameBoardPoint> _chain;

    public void Init(int itemId) {
        ItemId = itemId;
        _chain = new List<GameBoardPoint>();
    }

    public void SetStoredCallback(Action<GameElementBase> storedCallback) {
        StoredCallback = storedCallback;
    }

    public List<GameBoardPoint> GetChain() {
        return _chain;
    }

    /// <summary>
    /// Stores a copy, so later changes to the caller's list do not reach this item. GetChain still
    /// returns the internal list itself.
    /// </summary>
    public void SetChain(List<GameBoardPoint> newChain) {
        _chain = new List<GameBoardPoint>(newChain);
    }

}
