/*
 * Runs chain requests one at a time through a FIFO queue guarded by a busy flag. A build request
 * goes to the chain builder, and each build-complete event queues the next type in a fixed
 * sequence: line, bomb, snowflake, snowball, circle, final. A process-all request walks
 * GameChainConsts.ChainProcessOrder list by list. Inside a list, the processor's completion event
 * starts the next chain, and the next list starts only once every chain in the current list has
 * raised its animation-complete event. Init must run before any request, since it creates the
 * queue and subscribes the handlers; Dispose unsubscribes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.Game;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;
 
public class GameChainController : MonoBehaviour, IGameChainController {

    public IGameChainUtils ChainUtils {get; private set;}

    /// <summary>
    /// Lifecycle of one chain type during a process-all run: reset to Init, set to Started when
    /// handed to the processor, set to Complete by its animation event.
    /// </summary>
    private enum ChainState {
        Init,
        Started,
        Complete
    };

    [SerializeField] 
    private GameChainProcessor _chainProcessor;
    private IGameChainBuilder _chainBuilder;
    private int _currentProccessListId;
    private CustomLogProvider _logger;
    private const int ChainsCount = 6;
    
    /// <summary>
    /// Holds the state of all seven chain types for the current run; CheckChainsState without a
    /// list id requires every entry to match.
    /// </summary>
    private Dictionary<int,ChainState> _chainsCounter = new Dictionary<int,ChainState>() {
        {GameChainConsts.CHAIN_HORIZONTAL, ChainState.Init},
        {GameChainConsts.CHAIN_CIRCLE,ChainState.Init},
        {GameChainConsts.CHAIN_LINE, ChainState.Init},
        {GameChainConsts.CHAIN_BOMB,ChainState.Init},
        {GameChainConsts.CHAIN_SNOWFLAKE,ChainState.Init},
        {GameChainConsts.CHAIN_SNOWBALL,ChainState.Init},
        {GameChainConsts.CHAIN_FINAL, ChainState.Init},
    };

    private void Awake() {
        _logger = PermanentSingleton<LoggerController>.Instance.Logger;
    }

    public void Init() {
        ChainUtils = new GameChainUtils();
        ChainUtils.Init();

        _chainBuilder = new GameChainBuilder();
        _chainBuilder.Init(ChainUtils);

        _chainProcessor.Init(ChainUtils);

        _chainQueue = new List<IChainControllerQueueItem>();
        // Removing each handler before adding it means a second Init call still leaves one
        // subscription, so one event cannot advance the queue twice.
        Singleton<GameEventManager>.Instance.ChainBuildCompleteAction-= BuildNextChain;
        Singleton<GameEventManager>.Instance.ChainBuildCompleteAction += BuildNextChain;
        Singleton<GameEventManager>.Instance.ChainProcessCompleteAction-= ProcessNextChain;
        Singleton<GameEventManager>.Instance.ChainProcessCompleteAction += ProcessNextChain;
        Singleton<GameEventManager>.Instance.ChainAnimationCompleteAction-= CheckListProcessed;
        Singleton<GameEventManager>.Instance.ChainAnimationCompleteAction += CheckListProcessed;
    }

    public void StoreChainCallback(int chainType, Action<GameElementBase> storedCallback) {
        ChainUtils.GetChainItem(chainType).SetStoredCallback(storedCallback);
    }
 
    /// <summary>
    /// Appends to the queue tail and then runs the queue head, so an earlier waiting item starts
    /// first and this one waits while the busy flag is set.
    /// </summary>
    public void BuildChain(int chainType) {
        ChainControllerQueueItem chainQueueItem = new ChainControllerQueueItem();
        chainQueueItem.Init(ItemQueueType.BuildChain, chainType);
        _chainQueue.Add(chainQueueItem);
        ProcessChainQueue();
    }
 
    public void ProcessBirdChains() {
        ChainControllerQueueItem chainQueueItem = new ChainControllerQueueItem();
        chainQueueItem.Init(ItemQueueType.ProcessAll);
        _chainQueue.Add(chainQueueItem);
        ProcessChainQueue();
    }

    public bool CheckLastAction(int packId, int chainType) {
        return _chainProcessor.CheckLastAction(packId, chainType);
    }

    /// <summary>
    /// Returns true only when the processor reports no chains for ids 0 through 6 of the given
    /// pack; the default -1 is passed through unchanged.
    /// </summary>
    public bool AllChainsProcessed(int packId = -1) {
        for(int i = 0; i < 7; i++) {
            if(_chainProcessor.GetChainCount(packId, i) > 0) {
                return false;
            }
        }
        return true;
    }

    public void Dispose() {
        if (Singleton<GameEventManager>.Exist) {
            Singleton<GameEventManager>.Instance.ChainBuildCompleteAction -= BuildNextChain;
            Singleton<GameEventManager>.Instance.ChainProcessCompleteAction -= ProcessNextChain;
            Singleton<GameEventManager>.Instance.ChainAnimationCompleteAction -= CheckListProcessed;
        }
    }

    /// <summary>
    /// Clears the busy flag before queueing the follow-up type so that the follow-up can start at
    /// once. For example, a finished CHAIN_BOMB queues CHAIN_SNOWFLAKE.
    /// </summary>
    private void BuildNextChain(int prevChainType) {
        _isBusy = false;
        switch(prevChainType) {
            case GameChainConsts.CHAIN_LINE:
                BuildChain(GameChainConsts.CHAIN_BOMB);
                break;
            case GameChainConsts.CHAIN_BOMB:
                BuildChain(GameChainConsts.CHAIN_SNOWFLAKE);
                break;
            case GameChainConsts.CHAIN_SNOWFLAKE:
                BuildChain(GameChainConsts.CHAIN_SNOWBALL);
                break;
            case GameChainConsts.CHAIN_SNOWBALL:
                BuildChain(GameChainConsts.CHAIN_CIRCLE);
                break;
            case GameChainConsts.CHAIN_CIRCLE:
                BuildChain(GameChainConsts.CHAIN_FINAL);
                break;
            // Any other type, including CHAIN_FINAL, ends the sequence, and the queue resumes at
            // the end of the frame.
            default:
                StartCoroutine(WaitAndProcessQueue());
                break;
        }
    }

    /// <summary>
    /// Resets every state so that Complete marks from an earlier run cannot satisfy this run's list
    /// checks.
    /// </summary>
    private void StartChainsProcess() {
        _currentProccessListId = 0;
        for(int i = GameChainConsts.CHAIN_HORIZONTAL; i <= GameChainConsts.CHAIN_FINAL; i++) {
            _chainsCounter[i] = ChainState.Init;
        }
        StartProcessList();
    }

    private void StartProcessList() {
        _listChainCounter = 0;
        ProcessChain();
    }

    /// <summary>
    /// The chain id is ignored and the position counter advances instead. With a two-chain list,
    /// the second event makes the counter 2, which ends the list. The queue lock is released only
    /// after the last list's chains have all been processed.
    /// </summary>
    private void ProcessNextChain(int chainId) {
        _listChainCounter++;
        if (_listChainCounter < GameChainConsts.ChainProcessOrder[_currentProccessListId].Length) {
            ProcessChain();
        } else {
            if(_currentProccessListId == GameChainConsts.ChainProcessOrder.Length - 1) {
                ReleaseQueueLock();
            }
            TryProcessNextChainList();
        }
    }

    private void ProcessChain() {
        _chainsCounter[GameChainConsts.ChainProcessOrder[_currentProccessListId][_listChainCounter]] = ChainState.Started;
        // The flag is true only for the very first chain of the whole run.
        _chainProcessor.ProcessGameChain(GameChainConsts.ChainProcessOrder[_currentProccessListId][_listChainCounter], (_currentProccessListId == 0 && _listChainCounter == 0));
    }

    private bool CheckChainsState(ChainState state, int listId = -1) {
        if (listId != -1) {
            foreach(int i in GameChainConsts.ChainProcessOrder[listId]) {
                if (_chainsCounter[i] != state) {
                    return false;
                }
            }
        } else {
            foreach(KeyValuePair<int, ChainState> entry in _chainsCounter) {
                if (entry.Value != state) {
                    return false;
                }
            }
        }
        return true; 
    }

    /// <summary>
    /// Chains in the last list return early because no list follows them.
    /// </summary>
    private void CheckListProcessed(int chainId) {
        _chainsCounter[chainId] = ChainState.Complete;
        if(GameChainConsts.ChainProcessOrder[GameChainConsts.ChainProcessOrder.Length - 1].Contains(chainId)) {
            return;
        }
        TryProcessNextChainList();
    }

    /// <summary>
    /// Can be reached from both the processed and animated events; whichever event completes the
    /// list triggers the advance. The new list's chains are only Started, so a later call does not
    /// advance again.
    /// </summary>
    private void TryProcessNextChainList() {
        if(CheckChainsState(ChainState.Complete, _currentProccessListId) && _currentProccessListId + 1 < GameChainConsts.ChainProcessOrder.Length) {
            _currentProccessListId ++;
            StartProcessList();
        }
    }

    private void ReleaseQueueLock() {
        _isBusy = false;
        ProcessChainQueue();
    }

    private IEnumerator WaitAndProcessQueue() {
        yield return new WaitForEndOfFrame();
        ProcessChainQueue();
    }

    /// <summary>
    /// Index of the next chain inside the current list.
    /// </summary>
    private int _listChainCounter;
    
    private List<IChainControllerQueueItem> _chainQueue;
    private IChainControllerQueueItem _currentItem;
    /// <summary>
    /// Set while a queue item is running; cleared by a build completion, by the end of a
    /// process-all run, or by an unknown item type.
    /// </summary>
    private bool _isBusy;

    private void ProcessChainQueue() {
        if(_isBusy) {
            return;
        }

        if(_chainQueue.Count <= 0) {
            _currentItem = null;
            return;
        }

        _isBusy = true;
        _currentItem = _chainQueue[0];
        _chainQueue.RemoveAt(0);

        switch(_currentItem.ItemType) {
            case ItemQueueType.BuildChain:
                _chainBuilder.BuildChain(_currentItem.ChainType);
                break;
            case ItemQueueType.ProcessAll:
                StartChainsProcess();
                break;
            default:
                _logger.LogFormat(this, "ReleaseQueueLock!");
                // No new attempt is made here, so the remaining items wait until the next request
                // or completion event.
                _isBusy = false;
                break;
        }
    }

}
