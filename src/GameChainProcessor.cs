/*
 * Runs queued chains of board points, one chain type per call, turning each point's element into a
 * delayed animation or modifier change whose completion fires the chain item's stored callback.
 * ProcessGameChain can first open a new "chain pack" under an unused random id, keeping only the
 * three newest, and then hands the item fetched from the chain utils to the drop handler, the
 * lock/unlock handler or the destroy handler. Each handler records, for the current pack and chain
 * type, how many elements still owe a completion; CheckLastAction counts those down and
 * GetChainCount reads them. Awake must run before Init, which logs, and Init must run before any
 * other call because it creates the counter maps. Start and completion of every run are reported
 * to GameEventManager.
 */
using System;
using System.Collections.Generic;

using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Level;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.ChainLink;
using Game.GameElements.GameComponent.ChainLock;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Sarcophagus;
using Game.GameElements.GameElement;

using UnityEngine;

using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

public class GameChainProcessor : MonoBehaviour, IGameChainProcessor
{
    /// <summary>
    /// Pack id to (chain type to number of elements whose completion is still awaited). A handler
    /// sets the entry to the chain length, subtracts elements missing from the board, and
    /// CheckLastAction subtracts one per finished element.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> _chainsCounter;
    /// <summary>
    /// Pack ids in the order they were opened, oldest first, so trimming always drops index 0
    /// together with its counter map.
    /// </summary>
    private List<int> _chainsPackIds;
    /// <summary>
    /// Pack that handlers count into and stamp on elements. It starts at 0, which is kept on the
    /// first new pack because the map is empty then.
    /// </summary>
    private int _currentChainsPackId;
    private IGameChainUtils _chainUtils;
    private CustomLogProvider _logger;

    private void Awake()
    {
        _logger = PermanentSingleton<LoggerController>.Instance.Logger;
    }

    /// <summary>
    /// Replaces both counter collections, so any packs and counts from an earlier run are
    /// discarded.
    /// </summary>
    public void Init(IGameChainUtils utilsReference)
    {
        _logger.LogFormat(this, "Init {0}", _chainUtils);
        _chainUtils = utilsReference;
        _chainsCounter = new Dictionary<int, Dictionary<int, int>>();
        _chainsPackIds = new List<int>();
    }

    /// <summary>
    /// The handlers write into the current pack's map, which exists only after a call with
    /// newChainsPack true has opened it.
    /// </summary>
    public void ProcessGameChain(int chainType, bool newChainsPack)
    {
        _logger.LogFormat(this, "<color=orange>ProcessGameChain {0}</color>", (GameChainConsts.ChainType)chainType);
        if (newChainsPack)
        {
            // Rerolls while the id is taken; Random.Range with ints excludes the upper bound, so
            // ids fall in 0..63999.
            while (_chainsCounter.ContainsKey(_currentChainsPackId))
            {
                _currentChainsPackId = UnityEngine.Random.Range(0, 64000);
            }

            _chainsCounter.Add(_currentChainsPackId, new Dictionary<int, int>());
            _chainsPackIds.Add(_currentChainsPackId);

            // Keeps only the three newest packs: when a fourth is added, the oldest id and its
            // counters are removed, and later lookups for it behave as unknown packs.
            while (_chainsPackIds.Count > 3)
            {
                _chainsCounter.Remove(_chainsPackIds[0]);
                _chainsPackIds.RemoveAt(0);
            }
        }

        // Drop chains go to the drop handler, lock and unlock chains only change modifiers, and
        // every other type destroys or transforms the elements it hits.
        if (chainType == GameChainConsts.DROP_CHAIN)
        {
            this.ProcessDropBirds(_chainUtils.GetChainItem(chainType));
        }
        else if (chainType == GameChainConsts.LOCK_CHAIN || chainType == GameChainConsts.UNLOCK_CHAIN)
        {
            this.ProcessModifyBirds(_chainUtils.GetChainItem(chainType));
        }
        else
        {
            this.ProcessBirdChainInner(_chainUtils.GetChainItem(chainType));
        }
    }

    /// <summary>
    /// Called once per finished element. A positive count is decremented and true is returned only
    /// when it reaches zero, e.g. 2 gives false then true. An unknown pack or type, or a count
    /// already at zero, returns true.
    /// </summary>
    public bool CheckLastAction(int packId, int chainType)
    {
        _logger.LogFormat(this, "CheckLastAction {0}", (GameChainConsts.ChainType)chainType);

        if (_chainsCounter.ContainsKey(packId) && _chainsCounter[packId].ContainsKey(chainType) && _chainsCounter[packId][chainType] > 0)
        {
            _chainsCounter[packId][chainType] -= 1;
            return _chainsCounter[packId][chainType] <= 0;
        }
        else
        {
            return true;
        }
    }

    public int GetChainCount(int packId, int chainType)
    {
        _logger.LogFormat(this, "GetChainCount {0}", (GameChainConsts.ChainType)chainType);

        // A pack id of -1 sums the type over all kept packs, e.g. 2 left in one pack and 1 in
        // another gives 3; an unknown pack or type gives 0.
        if (packId == -1)
        {
            int count = 0;

            foreach (KeyValuePair<int, Dictionary<int, int>> keyVal in _chainsCounter)
            {
                count += keyVal.Value.ContainsKey(chainType) ? keyVal.Value[chainType] : 0;
            }

            return count;
        }

        return (!_chainsCounter.ContainsKey(packId) || !_chainsCounter[packId].ContainsKey(chainType)) ? 0 : _chainsCounter[packId][chainType];
    }

    private void ProcessBirdChainInner(IGameChainItem chainElement)
    {
        // Works on a copy taken before ClearChain, so clearing the stored chain and the unlock
        // entries queued by CheckChainModifier do not change the list being walked.
        List<GameBoardPoint> chain = new List<GameBoardPoint>(chainElement.GetChain());
        int count = chain.Count;
        int chainType = chainElement.ItemId;

        // Set even for an empty chain, so an earlier count for this type in the same pack is
        // overwritten with 0.
        _chainsCounter[_currentChainsPackId][chainType] = count;

        if (count > 0)
        {
            _chainUtils.ClearChain(chainElement.ItemId);

            _logger.LogFormat(this, "<color=orange>ProcessBirdChainInner {0}, {1}</color>", (GameChainConsts.ChainType)chainElement.ItemId, count);

            // A lightning chain also counts as a match: the match step is scheduled, the match
            // start is reported with the current match count, and the shot is reported as ended.
            if (chainType == GameChainConsts.LIGHTNING_CHAIN)
            {
                Singleton<ScoreManager>.Instance.ScheduleMatchStepUpdate();
                Singleton<GameEventManager>.Instance.ReportMatchChainProcessStart(count, Singleton<ScoreManager>.Instance.GetMatchCount());
                GEvents.Report(GE_Game.EndShoot.Create(true));
            }

            Singleton<GameEventManager>.Instance.ReportChainProcessStart(chainType, count);

            float delay = 0;

            // The delay grows by one period per point, including points with no element, so with a
            // period of 0.1 the first three points start at 0.1, 0.2 and 0.3.
            for (int i = 0; i < count; i++)
            {
                GameBoardPoint center = chain[i];

                delay += GameChainConsts.AnimationPeriod[chainElement.ItemId];

                if (center != null && Singleton<GameUtils>.Instance.GetElementByCoordinates(center) != null)
                {
                    GameElementBase element = Singleton<GameUtils>.Instance.GetElementByCoordinates(center);

                    GameElementAnimated animatedElement = element as GameElementAnimated;

                    // Tags the element with the pack whose counter its completion belongs to.
                    element.ChainPackId = _currentChainsPackId;

                    if (animatedElement != null)
                    {
                        // Runs before the animation so any chain-lock or chain-link partners are
                        // queued for unlocking while this element is still on the board.
                        CheckChainModifier(animatedElement);

                        // Registered before the animation starts so the stored callback fires when
                        // the animation finishes.
                        animatedElement.WaitAnimCompleted(delegate (int typeAnim, object data)
                        {
                            chainElement.StoredCallback(element);
                        });

                        if (element.Type == ElementType.BirdLightning)
                        {
                            animatedElement.StartAnimWithDelay(delay, GameElementAnimated.STRIKE_DESTROY, element);
                        }
                        else if (chainType == GameChainConsts.ICE_CHAIN && element.Type == ElementType.BirdIce)
                        {
                            // An ice bird hit by an ice chain is replaced by a simple bird of its
                            // expected color, keeping an active sarcophagus on the new bird, and
                            // the color is made available again.
                            BubbleBirds5.Model.Game.Birds.Color elColor = (element as GameElementIce).ExpectColor;

                            Singleton<GameUtils>.Instance.RemoveGameElement(element, false);

                            Singleton<GameBoardManager>.Instance.AddSimpleBird(
                                element.Center,
                                elColor,
                                animatedElement.GetModifierState(GameComponentType.Sarcophagus) == GameComponentState.Active ? new Dictionary<GameComponentType, IComponentParams> { { GameComponentType.Sarcophagus, new SarcophagusParams { InitialState = true } } } : null);

                            GEvents.Report(new GE_Game.ActiveBirdCommonType { numberBird = 1, typeBird = element.Type });

                            Singleton<GameUtils>.Instance.SetAvailableColor(elColor, 1);

                            animatedElement.StartAnimWithDelay(delay, IceBirdAnimator.ParamAnim.APPEAR, new IceBirdAnimator.ParamAnim { ElementColor = elColor });
                        }
                        else if (chainType == GameChainConsts.ICE_CHAIN && element.Type == ElementType.BossX7)
                        {
                            animatedElement.StartAnimWithDelay(delay, GameElementAnimated.X7_DESTROY, element);
                        }
                        else if (chainType == GameChainConsts.ICE_CHAIN && element.Type == ElementType.BirdTornado)
                        {
                            animatedElement.StartAnim(GameElementAnimated.TORNADO_EXPLOSION, null);
                        }
                        else if (element.Type == ElementType.BirdRainbow)
                        {
                            if (chainType == GameChainConsts.LIGHTNING_CHAIN)
                            {
                                animatedElement.StartAnimWithDelay(delay, GameElementAnimated.RAINBOW_DESTROY, new ElementAnimator.ElementAnimParams
                                { Score = Singleton<ScoreManager>.Instance.GetMatchMultiplier() });
                                Singleton<ScoreManager>.Instance.AddScore(Singleton<ScoreManager>.Instance.GetMatchMultiplier());
                            }
                            else if (chainType == GameChainConsts.RAINBOW_CHAIN)
                            {
                                animatedElement.StartAnimWithDelay(delay, GameElementAnimated.RAINBOW_EXPLOSION);
                            }
                            else
                            {
                                chainElement.StoredCallback(element);
                            }
                        }
                        else if (element.Type == ElementType.BirdMedic)
                        {
                            animatedElement.StartAnimWithDelay(delay, GameElementAnimated.MEDIC_DESTROY);
                        }
                        else
                        {
                            if (element.Type == ElementType.BirdTornado)
                            {
                                Singleton<GameEventManager>.Instance.ReportTornadoBlowup();
                            }

                            // Remaining elements are moved under the drop parent and get a destroy
                            // animation chosen by kind: bosses, other complex elements, or simple
                            // birds.
                            Singleton<GameUtils>.Instance.SetDropParent(element);

                            GameElementComplex complexElement = element as GameElementComplex;

                            if (complexElement != null)
                            {
                                GameElementBoss boss = element as GameElementBoss;

                                if (boss != null)
                                {
                                    boss.StartAnimWithDelay(delay, GameElementAnimated.BOSS_DESTROY);
                                }
                                else
                                {
                                    animatedElement.StartAnimWithDelay(delay, GameElementAnimated.DESTROY_ANIMATION);
                                }
                            }
                            else
                            {
                                if (chainType == GameChainConsts.LIGHTNING_CHAIN)
                                {
                                    animatedElement.StartAnimWithDelay(delay, GameElementAnimated.DESTROY_ANIMATION,
                                     new ElementAnimator.ElementAnimParams { Score = Singleton<ScoreManager>.Instance.GetMatchMultiplier() });
                                    // On lightning, simple birds add the match multiplier only
                                    // when their type has no bonus score.
                                    if (Singleton<ScoreManager>.Instance.ScoreUtils.GetBonusScore(element.Type) == 0)
                                    {
                                        Singleton<ScoreManager>.Instance.AddScore(Singleton<ScoreManager>.Instance.GetMatchMultiplier());
                                    }
                                }
                                else
                                {
                                    animatedElement.StartAnimWithDelay(delay, GameElementAnimated.STRIKE_DESTROY);
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.LogFormat(this, "<color=red>Unable to get animated element! item = {0}, {1}", center.X, center.Y);
                    }
                    // Ice chains leave elements on the board; every other type turns off collision
                    // first, through the complex element's flag or the plain 2D collider, so the
                    // element no longer collides while its animation plays, then removes it.
                    if (chainType != GameChainConsts.ICE_CHAIN)
                    {
                        GameElementComplex complexEl = element as GameElementComplex;
                        if (complexEl != null)
                        {
                            complexEl.IsColliderEnable = false;
                        }
                        else if (element.gameObject.GetComponent<Collider2D>() != null)
                        {
                            element.gameObject.GetComponent<Collider2D>().enabled = false;
                        }
                        Singleton<GameUtils>.Instance.RemoveGameElement(element, false);
                    }
                }
                else
                {
                    // A point with no element will never complete, so it is taken off the count
                    // that CheckLastAction waits on.
                    _chainsCounter[_currentChainsPackId][chainType] -= 1;
                }
            }
        }
        else
        {
            // With nothing to animate, no callback will arrive, so animation completion is
            // reported at once.
            Singleton<GameEventManager>.Instance.ReportChainAnimationComplete(chainType);
        }

        Singleton<GameEventManager>.Instance.ReportChainProcessComplete(chainType);
    }

    /// <summary>
    /// Queues unlock entries for elements tied to this one. A lock unlocks every linked point it
    /// lists; a link follows its next-link points in a walk.
    /// </summary>
    private void CheckChainModifier(GameElementBase element)
    {
        _logger.LogFormat(this, "<color=orange>check lock {0}</color>", element.name);

        ChainComponent chainModifier = element.GetModifier(GameComponentType.ChainLock) as ChainComponent;

        if (chainModifier != null)
        {
            // A lock that is active, or already marked for unlocking, releases its links.
            if (chainModifier.State == GameComponentState.Active || chainModifier.StoredMessage == GameComponentMessage.Unlock)
            {
                GameBoardPoint[] links = chainModifier.GetParams<ChainLockParams>().GetChainLinks();

                foreach (GameBoardPoint point in links)
                {
                    GameElementBase linkElement = Singleton<GameUtils>.Instance.GetElementByCoordinates(point);

                    if (linkElement != null)
                    {
                        ChainComponent linkChainModifier = (ChainComponent)linkElement.GetModifier(GameComponentType.ChainLink);

                        if (linkChainModifier != null)
                        {
                            if (linkElement.State == ElementState.Active || linkElement.State == ElementState.Modified)
                            {
                                // The Unlock mark keeps a link from being queued twice when
                                // several locks or chains reach it.
                                if (linkChainModifier.State == GameComponentState.Active && linkChainModifier
                                  .StoredMessage != GameComponentMessage.Unlock)
                                {
                                    linkChainModifier.StoredMessage = GameComponentMessage.Unlock;
                                    _chainUtils.AddChainElement(point, GameChainConsts.UNLOCK_CHAIN);
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            chainModifier = element.GetModifier(GameComponentType.ChainLink) as ChainComponent;

            if (chainModifier != null)
            {
                if (chainModifier.State == GameComponentState.Active || chainModifier.StoredMessage == GameComponentMessage.Unlock)
                {
                    ChainLinkParams chainParams = chainModifier.GetParams<ChainLinkParams>();

                    // The walk stops at the first point that is empty, not active or modified, or
                    // without an active link component. Links already marked are not queued again,
                    // but the walk continues through them.
                    while (chainParams != null && chainParams.GetNextLink() != null)
                    {
                        GameElementBase nextElement = Singleton<GameUtils>.Instance.GetElementByCoordinates(chainParams.GetNextLink());

                        if (nextElement != null)
                        {
                            if (nextElement.State == ElementState.Active || nextElement.State == ElementState.Modified)
                            {
                                if (nextElement.GetModifierState(GameComponentType.ChainLink) == GameComponentState.Active)
                                {
                                    ChainComponent tempModifier = (ChainComponent)nextElement.GetModifier(GameComponentType.ChainLink);

                                    if (tempModifier.StoredMessage != GameComponentMessage.Unlock)
                                    {
                                        tempModifier.StoredMessage = GameComponentMessage.Unlock;
                                        _chainUtils.AddChainElement(nextElement.Center, GameChainConsts.UNLOCK_CHAIN);
                                    }

                                    chainParams = tempModifier.GetParams<ChainLinkParams>();
                                }
                                else
                                {
                                    chainParams = null;
                                }
                            }
                            else
                            {
                                chainParams = null;
                            }
                        }
                        else
                        {
                            chainParams = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes chain links marked for unlocking and clouds from elements. Unlike the destroy
    /// handler, start is reported even when the chain is empty.
    /// </summary>
    private void ProcessModifyBirds(IGameChainItem chainElement)
    {
        List<GameBoardPoint> chain = new List<GameBoardPoint>(chainElement.GetChain());
        _chainUtils.ClearChain(chainElement.ItemId);

        int count = chain.Count;
        _chainsCounter[_currentChainsPackId][chainElement.ItemId] = count;
        _logger.LogFormat(this, "<color=orange>ProcessModifyBirds {0}, {1}</color>", (GameChainConsts.ChainType)chainElement.ItemId, count);
        Singleton<GameEventManager>.Instance.ReportChainProcessStart(chainElement.ItemId, count);

        if (count > 0)
        {
            float delay = 0;

            for (int i = 0; i < count; i++)
            {
                GameBoardPoint center = chain[i];

                GameElementBase element = center != null ? Singleton<GameUtils>.Instance.GetElementByCoordinates(center) : null;

                if (element != null)
                {
                    // Only points with an element push the delay, so the gaps between the elements
                    // still present stay even.
                    delay += GameChainConsts.AnimationPeriod[chainElement.ItemId];

                    element.ChainPackId = _currentChainsPackId;

                    bool hasCloud = element.GetModifierState(GameComponentType.Cloud) == GameComponentState.Active;

                    // A link is disabled only when it is active and already marked for unlocking
                    // by CheckChainModifier.
                    if (element.GetModifierState(GameComponentType.ChainLink) == GameComponentState.Active &&
                     ((ChainComponent)element.GetModifier(GameComponentType.ChainLink)).StoredMessage == GameComponentMessage.Unlock)
                    {
                        // If a cloud is also active, this step passes no callback and the cloud
                        // step below carries it, so the stored callback fires once, after the
                        // cloud is gone. Elements that are neither complex nor animated change at
                        // once and call back synchronously.
                        if (element is GameElementComplex)
                        {
                            (element as GameElementComplex).SetModifierStateWithDelay(delay, GameComponentType.ChainLink, GameComponentState.Disabled, hasCloud ? null : chainElement.StoredCallback);
                        }
                        else if (element is GameElementAnimated)
                        {
                            (element as GameElementAnimated).SetModifierStateWithDelay(delay, GameComponentType.ChainLink, GameComponentState.Disabled, hasCloud ? null : chainElement.StoredCallback);
                        }
                        else
                        {
                            element.SetModifierState(GameComponentType.ChainLink, GameComponentState.Disabled);
                            if (!hasCloud && chainElement.StoredCallback != null)
                                chainElement.StoredCallback(element);
                        }
                    }

                    if (hasCloud == true)
                    {
                        if (element is GameElementComplex)
                        {
                            (element as GameElementComplex).SetModifierStateWithDelay(delay, GameComponentType.Cloud, GameComponentState.Disabled, chainElement.StoredCallback);
                        }
                        else if (element is GameElementAnimated)
                        {
                            (element as GameElementAnimated).SetModifierStateWithDelay(delay, GameComponentType.Cloud, GameComponentState.Disabled, chainElement.StoredCallback);
                        }
                        else
                        {
                            element.SetModifierState(GameComponentType.Cloud, GameComponentState.Disabled);
                            if (chainElement.StoredCallback != null)
                                chainElement.StoredCallback(element);
                        }
                    }
                }
                else
                {
                    // Missing elements are subtracted so the count matches the callbacks that can
                    // still arrive.
                    _chainsCounter[_currentChainsPackId][chainElement.ItemId] -= 1;
                }
            }
        }
        else
        {
            Singleton<GameEventManager>.Instance.ReportChainAnimationComplete(chainElement.ItemId);
        }

        Singleton<GameEventManager>.Instance.ReportChainProcessComplete(chainElement.ItemId);
    }

    /// <summary>
    /// Drops each element off the board. Unlike the other handlers, the counter is written only for
    /// a non-empty chain, and no animation completion is reported when it is empty.
    /// </summary>
    private void ProcessDropBirds(IGameChainItem chainElement)
    {
        List<GameBoardPoint> chain = new List<GameBoardPoint>(chainElement.GetChain());
        _chainUtils.ClearChain(chainElement.ItemId);

        int count = chain.Count;
        _logger.LogFormat(this, "<color=orange>ProcessDropBirds {0}, {1}</color>", (GameChainConsts.ChainType)chainElement.ItemId, count);

        if (count > 0)
        {
            _chainsCounter[_currentChainsPackId][chainElement.ItemId] = count;
            float delay = 0;

            for (int i = 0; i < count; i++)
            {
                GameElementBase element = Singleton<GameUtils>.Instance.GetElementByCoordinates(chain[i]);

                if (element == null)
                {
                    _chainsCounter[_currentChainsPackId][chainElement.ItemId] -= 1;
                    continue;
                }

                element.ChainPackId = _currentChainsPackId;

                delay += GameChainConsts.AnimationPeriod[chainElement.ItemId];

                GameElementAnimated animatedElement = element as GameElementAnimated;

                bool custom = false;
                GameObject elGameObject = element.gameObject;
                // On rotate levels the element's rotation block is disabled before it leaves the
                // board.
                if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate)
                {
                    elGameObject.GetComponent<BirdRotateBlock>().DisableRotationBlock();
                }

                Singleton<GameUtils>.Instance.SetDropParent(element);

                // An element with a drop component completes through that component's state change
                // and not through the animation, so only one path fires the stored callback.
                IGameComponent dropComponent = element.GetModifier(GameComponentType.Drop);
                if (dropComponent != null)
                {
                    custom = true;
                    dropComponent.SetStateChangeCompleteCallback(() => chainElement.StoredCallback(element));
                    dropComponent.ChangeState(GameComponentState.Active);
                }

                // The point leaves the utils' chain data, and the element leaves the board, before
                // its drop animation starts.
                _chainUtils.RemoveElementFromChain(element.Center, 1);
                Singleton<GameUtils>.Instance.RemoveGameElement(element, false);

                if (!custom)
                {
                    animatedElement.WaitAnimCompleted(delegate (int typeAnim, object data)
                    {
                        chainElement.StoredCallback(element);
                    });
                }

                // Bosses play the boss drop; common and zombie elements play the animal drop.
                switch (animatedElement.IsCustomTypeAnim)
                {
                    case AnimSourceType.common:
                        if (animatedElement is GameElementAnimal)
                        {
                            animatedElement.StartAnimWithDelay(delay, GameElementAnimated.ANIMAL_DROP);
                        }
                        else
                        {
                            animatedElement.StartAnimWithDelay(delay, GameElementAnimated.ANIMAL_DROP);
                        }
                        break;
                    case AnimSourceType.boss:
                        animatedElement.StartAnimWithDelay(delay, GameElementAnimated.BOSS_DROP);
                        break;
                    case AnimSourceType.zombie:
                        animatedElement.StartAnimWithDelay(delay, GameElementAnimated.ANIMAL_DROP);
                        break;
                }
            }
        }

        // Completion is reported under the drop chain constant, not the item's id.
        Singleton<GameEventManager>.Instance.ReportChainProcessComplete(GameChainConsts.DROP_CHAIN);
    }
}
