/*
 * Keeps two sets of point lists for the board, the chains and the candidates, each held in a
 * dictionary keyed by an integer chain type. Entries are created lazily on first lookup, so most
 * callers never check whether a type exists yet. Points are added, removed or merged into these
 * lists. Merging can also raise the state of the board elements at the newly added points. Init
 * must run before any other method, because both dictionaries stay null until then.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Logger;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Helpers.Singleton;


public class GameChainUtils : IGameChainUtils
{
    /// <summary>
    /// Chain items keyed by chain type; a type gets an item the first time GetChainItem is asked
    /// for it.
    /// </summary>
    private Dictionary<int, IGameChainItem> _elementChains;
    /// <summary>
    /// Candidate items, kept apart from the chains but keyed by the same chain types.
    /// </summary>
    private Dictionary<int, IGameChainItem> _elementCandidateChains;

    private CustomLogProvider _logger;

    public GameChainUtils()
    {
        _logger = PermanentSingleton<LoggerController>.Instance.Logger;
    }

    /// <summary>
    /// Calling Init again replaces both dictionaries, dropping every chain and candidate collected
    /// so far.
    /// </summary>
    public void Init()
    {
        _logger.LogFormat(this, "Init");
        _elementChains = new Dictionary<int, IGameChainItem>();
        _elementCandidateChains = new Dictionary<int, IGameChainItem>();
    }

    /// <summary>
    /// Returns the item for the type, creating and initialising an empty one first if the type has
    /// none, so the result is never null.
    /// </summary>
    public IGameChainItem GetChainItem(int chainType)
    {
        if(!_elementChains.ContainsKey(chainType))
        {
            _logger.LogFormat(this, "GetChainItem {0} (create new)", (GameChainConsts.ChainType) chainType);

            _elementChains[chainType] = new GameChainItem();
            _elementChains[chainType].Init(chainType);
        }
        else
        {
            _logger.LogFormat(this, "GetChainItem {0}", (GameChainConsts.ChainType) chainType);
        }
        return _elementChains[chainType];
    }

    /// <summary>
    /// Same lazy creation as GetChainItem, but against the candidate dictionary.
    /// </summary>
    private IGameChainItem GetCandidateItem(int chainType)
    {
        if(!_elementCandidateChains.ContainsKey(chainType))
        {
            _logger.LogFormat(this, "GetChainItem {0} (create new)", (GameChainConsts.ChainType) chainType);

            _elementCandidateChains[chainType] = new GameChainItem();
            _elementCandidateChains[chainType].Init(chainType);            
        }
        else
        {
            _logger.LogFormat(this, "GetChainItem {0}", (GameChainConsts.ChainType) chainType);
        }

        return _elementCandidateChains[chainType];
    }

    /// <summary>
    /// Unlike GetChain, this does not create a missing chain: an unknown type gives null. The index
    /// must lie within that chain, as the list indexer is used unchecked.
    /// </summary>
    public GameElementBase GetElement(int index, int chainType)
    {        
        _logger.LogFormat(this, "GetElement {0} from {1}", index, (GameChainConsts.ChainType) chainType);

        GameElementBase element = null;

        if(_elementChains.ContainsKey(chainType))
        {
            element = Singleton<GameUtils>.Instance.GetElementByCoordinates(_elementChains[chainType].GetChain()[index]);
        }

        return element;
    }

    public List<GameBoardPoint> GetChain(int chainType)
    {
        _logger.LogFormat(this, "GetChain {0}", (GameChainConsts.ChainType) chainType);
        IGameChainItem gameChainItem = GetChainItem(chainType);
        return gameChainItem.GetChain();
    }

    public List<GameBoardPoint> GetCandidates(int chainType)
    {
        _logger.LogFormat(this, "GetCandidates {0}", (GameChainConsts.ChainType) chainType);
        IGameChainItem gameCandidateItem = GetCandidateItem(chainType);
        return gameCandidateItem.GetChain();
    }

    /// <summary>
    /// A null point is logged and ignored. A point already in the chain is not added again, so
    /// chain lists hold each point at most once.
    /// </summary>
    public void AddChainElement(GameBoardPoint elementCenter, int chainType)
    {
        if(elementCenter == null)
        {
            _logger.LogFormat(this, "AddChainElement (null, {0})! return", (GameChainConsts.ChainType) chainType);
            return;
        }

        _logger.LogFormat(this, "AddChainElement ({0}, {1}) to {2}", elementCenter.X, elementCenter.Y, (GameChainConsts.ChainType) chainType);
        var chain = GetChain(chainType);

        if(!chain.Contains(elementCenter))
        {
            chain.Add(elementCenter);
        }
    }

    /// <summary>
    /// Unlike AddChainElement, this does not check for duplicates, so a point can appear several
    /// times among the candidates.
    /// </summary>
    public void AddCandidateElement(GameBoardPoint elementCenter, int chainType)
    {
        if(elementCenter == null)
        {
            _logger.LogFormat(this, "AddCandidateElement (null, {0})! return", (GameChainConsts.ChainType) chainType);
            return;
        }

        _logger.LogFormat(this, "AddCandidateElement ({0}, {1}) to {2}", elementCenter.X, elementCenter.Y, (GameChainConsts.ChainType) chainType);
        var chain = GetCandidates(chainType);
        chain.Add(elementCenter);
    }

    public int GetChainCount(int chainType)
    {
        _logger.LogFormat(this, "GetChainCount {0}", (GameChainConsts.ChainType) chainType);
        return GetChain(chainType).Count;
    }

    public int GetCandidatesCount(int chainType)
    {
        _logger.LogFormat(this, "GetCandidatesCount {0}", (GameChainConsts.ChainType) chainType);
        return GetCandidates(chainType).Count;
    }

    /// <summary>
    /// Puts every element found at the given points back to the Default state; points with no
    /// element are skipped. The list itself is emptied only when clearFlag is true, so a caller can
    /// reset states and keep the points.
    /// </summary>
    public void ClearAndResetChain(List<GameBoardPoint> chain, bool clearFlag)
    {
        _logger.LogFormat(this, "ClearAndResetChain");
        if(chain == null)
        {
            _logger.LogFormat(this, "ClearAndResetChain null!");
            return;
        }

        int chainCount = chain.Count;
        for(int i = 0; i < chainCount; i++)
        {
            if(Singleton<GameUtils>.Instance.GetElementByCoordinates(chain[i]) != null)
            {
                Singleton<GameUtils>.Instance.GetElementByCoordinates(chain[i]).State = ElementState.Default;
            }
        }

        if(clearFlag)
        {
            chain.Clear();
        }
    }

    public void ClearChain(int chainType)
    {
        _logger.LogFormat(this, "ClearChain {0}", (GameChainConsts.ChainType) chainType);
        GetChain(chainType).Clear();
    }

    public void ClearCandidates(int chainType)
    {
        _logger.LogFormat(this, "ClearCandidates {0}", (GameChainConsts.ChainType) chainType);
        GetCandidates(chainType).Clear();
    }

    /// <summary>
    /// Only touches types that already have an entry and never creates one. List.Remove drops only
    /// the first match, so a repeated candidate point leaves its other copies in place.
    /// </summary>
    public void RemoveElementFromChain(GameBoardPoint point, int chainType)
    {
        if(point == null)
        {
            return;
        }

        if(_elementChains.ContainsKey(chainType) && _elementChains[chainType].GetChain().Contains(point))
        {
            _elementChains[chainType].GetChain().Remove(point);
        }

        if(_elementCandidateChains.ContainsKey(chainType) && _elementCandidateChains[chainType].GetChain().Contains(point))
        {
            _elementCandidateChains[chainType].GetChain().Remove(point);
        }
    }

    /// <summary>
    /// Removes the point from every chain and every candidate list, of any type.
    /// </summary>
    public void RemoveElementFromChains(GameBoardPoint point)
    {
        if(point == null)
        {
            _logger.LogFormat(this, "RemoveElementFromChains (null)! return");
            return;
        }

        _logger.LogFormat(this, "AddCandidateElement ({0}, {1})", point.X, point.Y);

        foreach(var element in _elementChains)
        {
            if(element.Value.GetChain().Contains(point))
            {
                element.Value.GetChain().Remove(point);
            }
        }

        foreach(var element in _elementCandidateChains)
        {
            if(element.Value.GetChain().Contains(point))
            {
                element.Value.GetChain().Remove(point);
            }
        }
    }

    /// <summary>
    /// Replaces the chain with a new merged list, rather than adding into the one it had. A null
    /// list is logged and leaves the chain as it was.
    /// </summary>
    public void UnionChainList(List<GameBoardPoint> newList, int chainType, int state)
    {
        if(newList == null)
        {
            _logger.LogFormat(this, "UnionChainList {0} with null! return", (GameChainConsts.ChainType) chainType);
            return;
        }

        IGameChainItem item = GetChainItem(chainType);
        item.SetChain(UnionLists(GetChain(chainType), newList, state));
    }

    public void UnionCandidateList(List<GameBoardPoint> newList, int chainType, int state)
    {
        if(newList == null)
        {
            _logger.LogFormat(this, "UnionCandidateList {0} with null! return", (GameChainConsts.ChainType) chainType);
            return;
        }

        IGameChainItem item = GetCandidateItem(chainType);
        item.SetChain(UnionLists(GetCandidates(chainType), newList, state));
    }

    /// <summary>
    /// Merges the candidates into the chain and hands the same resulting list object to both items.
    /// </summary>
    public void UnionChainCandidateList(int chainType, int state)
    {
        IGameChainItem itemChain = GetChainItem(chainType);
        IGameChainItem itemCandidate = GetCandidateItem(chainType);
        List<GameBoardPoint> unionList = UnionLists(GetChain(chainType), GetCandidates(chainType), state);

        itemChain.SetChain(unionList);
        itemCandidate.SetChain(unionList);
    }

    /// <summary>
    /// Builds a fresh list from list1, so list1 must not be null, then appends each point of list2
    /// not yet present, keeping order. For example, [A,B] merged with [B,C] gives [A,B,C]. A repeat
    /// inside list2 is added only once.
    /// </summary>
    private List<GameBoardPoint> UnionLists(List<GameBoardPoint> list1, List<GameBoardPoint> list2, int state)
    {
        _logger.LogFormat(this, "UnionLists");
        List<GameBoardPoint> result = new List<GameBoardPoint>(list1);

        if(list2 != null)
        {
            // A state of 0 means the board is not touched; any other value is applied to the board
            // elements below.
            bool needSuspended = state != 0;
            int count = list2.Count;
            for(int i = 0; i < count; i++)
            {
                if(!result.Contains(list2.ElementAt(i)))
                {
                    result.Add(list2.ElementAt(i));

                    // Only points newly taken from list2 are affected; the points already in list1
                    // keep their element state.
                    if(needSuspended)
                    {
                        GameElementBase element = Singleton<GameBoardTable>.Instance.GetBoardRow(list2.ElementAt(i).X).GetElement(list2.ElementAt(i).Y);

                        // States only rise, never fall. With state 2, an element at 1 becomes 2,
                        // while one at 3 stays at 3.
                        if(element != null && (int) element.State < state)
                        {
                            element.State = (ElementState) state;
                        }
                    }
                }
            }
        }

        return result;
    }    
}
