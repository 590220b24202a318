/*
 * Declares per-type chain storage: each int chain type has a chain list and a candidate list of
 * board points. These lists can be read, counted, grown, merged, cleared and pruned.
 */
using System.Collections.Generic;
using BubbleBirds5.Game;

namespace BubbleBirds5.Model.Game
{
    public interface IGameChainUtils
    {
        void Init();
        IGameChainItem GetChainItem(int chainType);
        /// <summary>
        /// An element is fetched by its position in the chain of that type, not by board point.
        /// </summary>
        GameElementBase GetElement(int index, int chainType);
        List<GameBoardPoint> GetChain(int chainType);
        List<GameBoardPoint> GetCandidates(int chainType);
        void AddChainElement(GameBoardPoint elementCenter, int chainType);
        void AddCandidateElement(GameBoardPoint elementCenter, int chainType);
        int GetChainCount(int chainType);
        int GetCandidatesCount(int chainType);
        /// <summary>
        /// Takes the list itself rather than a chain type, with a flag that decides whether
        /// clearing happens.
        /// </summary>
        void ClearAndResetChain(List<GameBoardPoint> chain, bool clearFlag);
        void ClearChain(int chainType);
        void ClearCandidates(int chainType);
        void RemoveElementFromChain(GameBoardPoint point, int chainType);
        /// <summary>
        /// Takes no chain type, unlike RemoveElementFromChain.
        /// </summary>
        void RemoveElementFromChains(GameBoardPoint point);
        /// <summary>
        /// The state parameter defaults to 0, the number of ElementState.Default.
        /// </summary>
        void UnionChainList(List<GameBoardPoint> newList, int chainType, int state = 0);
        void UnionCandidateList(List<GameBoardPoint> newList, int chainType, int state = 0);
        /// <summary>
        /// Merges the candidates of one type into that type's chain, with the same state default.
        /// </summary>
        void UnionChainCandidateList(int chainType, int state = 0);
    }
}
