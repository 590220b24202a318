/*
 * Runs one chest through its states: Closed or ReadyToOpen while its open condition listens for
 * progress, then ReadyToApplyReward after OpenChest, then Done after ApplyReward hands all rewards
 * to the shared apply controller. The open condition is built by ChestFactory from the static data
 * and replaced on every StartProcess or Init, with its completion event mapped onto the chest
 * state. Each change through ChangeChestState raises OnChestStateChangeEvent, which ChestManager
 * uses to stop and remove the chest. GetState snapshots the chest and its condition for saving.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using UniRx;
using UnityEngine.Assertions;
using UnityEngine;

namespace Assets.Scripts.Chests.Controllers
{
  public class ChestController : IChestController, IChestInformer
  {
    /// <summary>
    /// Exposed read-only through State; Init sets it directly, so restoring raises no
    /// OnChestStateChangeEvent.
    /// </summary>
    private readonly ReactiveProperty<ChestState> _chestState = new ReactiveProperty<ChestState>();
    private readonly ChestStaticData _chestStaticData;
    private readonly IChestRewardApplyController _chestRewardApplyController;
    private bool _enableLog = false;

  #region Implementation of IChestInformer

    public string ID
    {
      get { return _chestStaticData.ID; }
    }

    public ChestType Type
    {
      get { return _chestStaticData.Type; }
    }

    public List<BaseChestReward> Rewards
    {
      get { return _chestStaticData.Rewards; }
    }

    public IChestOpenConditionInformer ConditionInformer
    {
      get { return ChestOpenCondition; }
    }

  #endregion

  #region Implementation of IChestController

    public IReadOnlyReactiveProperty<ChestState> State
    {
      get { return _chestState; }
    }

    public IChestOpenConditionController ChestOpenCondition { get; private set; }
    
    public event Action<IChestInformer, ChestState> OnChestStateChangeEvent;


    public static IChestController Create(ChestStaticData staticData, IChestRewardApplyController chestRewardApplyController)
    {
      return new ChestController(staticData, chestRewardApplyController);
    }

    /// <summary>
    /// Ignored unless ReadyToOpen. StopProcess runs before the state change, so no later progress
    /// message can move the chest back to Closed.
    /// </summary>
    public void OpenChest()
    {
      if (_chestState.Value != ChestState.ReadyToOpen)
      {
        return;
      }

      StopProcess();

      if (_enableLog)
      {
        Debug.LogFormat("[{0}] OpenChest: Chest successfully opened", GetType().Name);
      }
      
      ChangeChestState(ChestState.ReadyToApplyReward);
    }

    /// <summary>
    /// Ignored unless ReadyToApplyReward, and the move to Done right after means the rewards are
    /// applied once; Done also lets ChestManager drop this controller.
    /// </summary>
    public void ApplyReward()
    {
      if (_chestState.Value != ChestState.ReadyToApplyReward)
      {
        return;
      }

      _chestRewardApplyController.ApplyReward(_chestStaticData.Rewards);

      if (_enableLog)
      {
        Debug.LogFormat("[{0}] ApplyReward: Reward was getted", GetType().Name);
      }

      ChangeChestState(ChestState.Done);
    }

    /// <summary>
    /// ChestOpenCondition must already exist, created by StartProcess or Init, or this throws
    /// NullReferenceException.
    /// </summary>
    public ChestControllerState GetState()
    {
      ChestOpenConditionState openConditionState = ChestOpenCondition.GetState();
      ChestControllerState state = new ChestControllerState
        {
          ChestId = this.ID,
          ConditionState = openConditionState,
          State = _chestState.Value,
          Type = this.Type
        };

      return state;
    }


    /// <summary>
    /// Restores saved state; the condition is subscribed only while the chest can still become
    /// ready to open, so an opened chest does not fall back to Closed on later messages.
    /// </summary>
    public void Init(ChestControllerState state)
    {
      _chestState.Value = state.State;

      bool needToSubscribe = (state.State == ChestState.Closed || state.State == ChestState.ReadyToOpen); 

      // The previous condition is detached and unsubscribed before being replaced, so it stops
      // receiving messages.
      if (ChestOpenCondition != null)
      {
        StopProcess();
      }
      CreateOpenCondition(needToSubscribe);
      // Puts the saved progress, target and chest id onto the new condition, replacing the values
      // from static data.
      ChestOpenCondition.Init(state.ConditionState);

      if (needToSubscribe)
      {
        ChestOpenCondition.StartProcessing();
      }
      else
      {
        ChestOpenCondition.StopProcessing();
      }
    }

    /// <summary>
    /// Each call builds a fresh condition from static data, so progress starts from the condition's
    /// defaults; on the first call from RegisterChest there is no old condition to stop.
    /// </summary>
    public void StartProcess()
    {
      if (ChestOpenCondition != null)
      {
        StopProcess();
      }
      CreateOpenCondition();
      ChestOpenCondition.StartProcessing();
    }

    /// <summary>
    /// Needs an existing ChestOpenCondition; it stays assigned after stopping so GetState can still
    /// read it.
    /// </summary>
    public void StopProcess()
    {
      ChestOpenCondition.OnChestOpenConditionEvent -= OnChectOpenConditionHandler;
      ChestOpenCondition.StopProcessing();
    }

    public override string ToString()
    {
      string result = string.Format("[{0}] Chest info: {1}", GetType().Name, _chestStaticData);
      return result;
    }


  #endregion


    public ChestController(ChestStaticData staticData, IChestRewardApplyController chestRewardApplyController)
    {
      _chestStaticData = staticData;
      _chestRewardApplyController = chestRewardApplyController;
    }

    /// <summary>
    /// Raises the event on every call even when the value is unchanged, e.g. each repeated
    /// incomplete progress report raises Closed again.
    /// </summary>
    private void ChangeChestState(ChestState state)
    {
      _chestState.Value = state;
      RaiseChestChangeEvent();
    }


    /// <summary>
    /// An incomplete report moves the chest back to Closed, so dropping below the target revokes
    /// ReadyToOpen.
    /// </summary>
    private void OnChectOpenConditionHandler(IChestOpenConditionController conditionController, bool isCompleted)
    {
      ChangeChestState(isCompleted ? ChestState.ReadyToOpen : ChestState.Closed);

      if (_enableLog)
      {
        Debug.LogFormat("[{0}] OnChectOpenConditionCompletedHandler: Chest ready to Open: {1}", GetType().Name, isCompleted);
      }
    }

    /// <summary>
    /// With needToSubscribe false the completion event is not hooked, so this condition cannot
    /// change the chest state.
    /// </summary>
    private void CreateOpenCondition(bool needToSubscribe = true)
    {
      ChestOpenCondition = ChestFactory.OpenConditions.CreateChestOpenConditionController(_chestStaticData.OpenConditionParameter);
      if (needToSubscribe)
      {
        ChestOpenCondition.OnChestOpenConditionEvent += OnChectOpenConditionHandler;
      }
    }

    private void RaiseChestChangeEvent()
    {
      if (OnChestStateChangeEvent != null)
      {
        OnChestStateChangeEvent(this, _chestState.Value);
      }
    }
  }
}
