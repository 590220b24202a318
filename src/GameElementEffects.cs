/*
 * Keeps a singleton pool of reusable effect objects for each AnimationType and plays them at board
 * positions. Init maps each type to its inspector array and marks how many slots are live.
 * PlayEffect reuses the first idle live effect, clones slot 0 into the next slot when all are busy
 * and room remains, and otherwise skips the effect. On every path where no effect plays, the
 * callback is invoked at once, so callers can chain on it either way.
 */
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.Game;
using UnityEngine;
using CalveVel.Helpers.Singleton;

public class GameElementEffects : Singleton<GameElementEffects>, IGameElementEffects
{
    [SerializeField]
    private BirdEffectBase[] _cloudDismissEffects;

    [SerializeField]
    private BirdEffectBase[] _simpleBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _electroBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _metallBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _medicBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _iceBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _iceUpdateEffects;

    [SerializeField]
    private BirdEffectBase[] _zombieBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _tornadoBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _spikeBlowupEffects;

    [SerializeField]
    private BirdEffectBase[] _electroIdleEffects;

    [SerializeField]
    private BirdEffectBase[] _iceIdleEffects;

    [SerializeField]
    private BirdEffectBase[] _scoreEffects;

    [SerializeField]
    private BirdEffectBase[] _sarcophagusEffects;

    [SerializeField]
    private BirdEffectBase[] _chainBreakEffects;

    [SerializeField]
    private BirdEffectBase[] _bossDamageEffects;

    /// <summary>
    /// ChainLockUnlock and ChainLinkBreak map to the same array object but keep separate live
    /// counts.
    /// </summary>
    private Dictionary<AnimationType, BirdEffectBase[]> _allEffects;

    private AnimationType _currAnimationType;

    /// <summary>
    /// Live-slot count for each type, indexed by the enum's int value. Every mapped AnimationType
    /// must therefore cast to a value below the dictionary's entry count.
    /// </summary>
    private int[] _effectCount;

    public override void Init()
    {
        base.Init();

        _allEffects = new Dictionary<AnimationType, BirdEffectBase[]> {
			{ AnimationType.CloudDismiss, _cloudDismissEffects },
			{ AnimationType.SimpleBirdBlowup, _simpleBlowupEffects },
			{ AnimationType.ElectroBirdBlowup, _electroBlowupEffects },
			{ AnimationType.MetallBirdBlowup, _metallBlowupEffects },
			{ AnimationType.IceBirdBlowup, _iceBlowupEffects },
			{ AnimationType.ZombieBirdBlowup, _zombieBlowupEffects },
			{ AnimationType.TornadoBirdBlowup, _tornadoBlowupEffects },
			{ AnimationType.SpikeBirdBlowup, _spikeBlowupEffects },
			{ AnimationType.ElectroBirdIdle, _electroIdleEffects },
			{ AnimationType.IceBirdIdle, _iceIdleEffects },
			{ AnimationType.ScoreAnimation, _scoreEffects },
			{ AnimationType.SarcophagusDestroy, _sarcophagusEffects },
			{ AnimationType.ChainLockUnlock, _chainBreakEffects },
			{ AnimationType.ChainLinkBreak, _chainBreakEffects },
            { AnimationType.IceBirdUpdate, _iceUpdateEffects },
			{ AnimationType.MedicBirdBlowup, _medicBlowupEffects },
			{ AnimationType.BossDamage, _bossDamageEffects },
		};

        _effectCount = new int[_allEffects.Count];

        foreach (KeyValuePair<AnimationType, BirdEffectBase[]> item in _allEffects)
        {
            // Empty or unassigned arrays get a count of 0 so PlayEffect never indexes them; any
            // other array starts with 10 slots treated as live, or all of its elements when it
            // has fewer.
            _effectCount[(int)item.Key] = item.Value == null || item.Value.Length <= 0 ? 0 : Mathf.Min(10, item.Value.Length);
        }

        InitializeAllFx();
    }

    public void PlayEffect(AnimationType type, Vector3 position, System.Action callback = null, Hashtable animParams = null, Transform parentTransform = null, int? sortingLayer = null)
    {
        // Effects more than one cell width beyond the bottom or top bound are not played; the
        // callback still runs.
        if (position.y < Singleton<GameUtils>.Instance.GetBottomBound() - GameConsts.CellWidth ||
            position.y > Singleton<GameUtils>.Instance.GetTopBound() + GameConsts.CellWidth)
        {
            callback?.Invoke();
            return;
        }

        // Recorded on each call; every array lookup below goes through it.
        _currAnimationType = type;

        int freeBirdEffectIndx = -1;

        // Only the live slots are scanned, and null slots among them are skipped.
        for (int i = 0; i < _effectCount[(int)type]; i++)
        {
            if (_allEffects[_currAnimationType][i] != null && !_allEffects[_currAnimationType][i].IsPlaying())
            {
                freeBirdEffectIndx = i;
                break;
            }
        }

        // Grows the pool by cloning slot 0 while the live count is below Length - 1. For example,
        // a 15-slot array starts with 10 live, and while all are busy, cloning fills slots 10 to
        // 13. An array of 10 or fewer slots never clones, because its live count already equals
        // its length.
        if (freeBirdEffectIndx == -1 && _effectCount[(int)type] < _allEffects[_currAnimationType].Length - 1)
        {
            var initiator = _allEffects[_currAnimationType][0];
            var obj = initiator.Clone();
            _allEffects[_currAnimationType][_effectCount[(int)type]] = obj;
            freeBirdEffectIndx = _effectCount[(int)type];
            _effectCount[(int)type]++;
        }

        if (freeBirdEffectIndx != -1)
        {
            if (animParams != null)
            {
                _allEffects[_currAnimationType][freeBirdEffectIndx].ApplyParams(animParams);
            }

            // With a parent, position is taken as local to that parent; otherwise it is a world
            // position.
            if (parentTransform != null)
            {
                _allEffects[_currAnimationType][freeBirdEffectIndx].GetGameObject().transform.parent = parentTransform;
                _allEffects[_currAnimationType][freeBirdEffectIndx].GetGameObject().transform.localPosition = position;
            }
            else
            {
                _allEffects[_currAnimationType][freeBirdEffectIndx].GetGameObject().transform.position = position;
            }

            // sortingLayer overrides sortingOrder only when the effect has a renderer.
            if (sortingLayer != null && _allEffects[_currAnimationType][freeBirdEffectIndx].GetRenderer() != null)
            {
                _allEffects[_currAnimationType][freeBirdEffectIndx].GetRenderer().sortingOrder = sortingLayer.Value;
            }

            _allEffects[_currAnimationType][freeBirdEffectIndx].Play(callback);
        }
        else
        {
            callback?.Invoke();
        }
    }

    /// <summary>
    /// Calls OnInit on each non-null effect in every mapped array. At this point only the inspector
    /// entries exist; clones are made later in PlayEffect.
    /// </summary>
    private void InitializeAllFx()
    {
        foreach (var item in _allEffects)
        {
            if (item.Value != null)
            {
                foreach (var fx in item.Value)
                {
                    if (fx != null)
                    {
                        fx.OnInit();
                    }
                }
            }
        }
    }
}
