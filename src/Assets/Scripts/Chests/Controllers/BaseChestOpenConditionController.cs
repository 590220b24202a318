/*
 * Base for a chest's open condition, which tracks progress toward an integer target from one
 * global event message type. StartProcessing and StopProcessing subscribe and unsubscribe this
 * object for TMessage on the global event system; the subclass's Handle updates _currentProgress
 * and calls RaiseOnChestOpenConditionEvent, which ChestController listens to. GetState and Init
 * carry ChestId, Target and progress to and from saved state.
 */
using System;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.EventNotificationSystem;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Chests.Controllers
{
  public abstract class BaseChestOpenConditionController<TMessage> : IChestOpenConditionController, IHandleEventMessage<TMessage>, IChestOpenConditionInformer
  {
    private bool _enableLog;

    protected readonly ReactiveProperty<float> _calculatedProgress = new ReactiveProperty<float>();
    protected readonly ReactiveProperty<int> _currentProgress = new ReactiveProperty<int>();

    protected BaseChestOpenConditionController(ChestOpenConditionParameter parameter)
    {
      ChestId = parameter.ChestId;
      Target = parameter.Target;

      if (_enableLog)
      {
        Debug.LogFormat("[{0}] base chest open condition parameter : {1}", GetType().Name, parameter);
      }
    }

    

#region Implementation of IChestOpenConditionController

    public int ChestId { get; private set; }
    public int Target { get; private set; }

    public IReadOnlyReactiveProperty<float> CalculatedProgress
    {
      get
      {
        // Recomputed only when this getter is read, not when _currentProgress changes; e.g.
        // progress 3 with Target 10 gives 0.3. Float division means a Target of 0 yields NaN or
        // infinity instead of throwing.
        _calculatedProgress.Value = (float) _currentProgress.Value / (float) Target;
        return _calculatedProgress;
      }
    }

    public IReadOnlyReactiveProperty<int> CurrentProgress
    {
      get { return _currentProgress; }
    }

    public event Action<IChestOpenConditionController, bool> OnChestOpenConditionEvent;

    public void StartProcessing()
    {
      ((IEventNotificationSafe)EventNotificationSystem.EventNotificationSystem.Global).Subscribe<TMessage>(this);
    }

    public void StopProcessing()
    {
      ((IEventNotificationSafe)EventNotificationSystem.EventNotificationSystem.Global).Unsubscribe<TMessage>(this);
    }

    public ChestOpenConditionState GetState()
    {
      var state = new ChestOpenConditionState();
      state.ChestId = ChestId;
      state.Target = Target;
      state.CurrentProgress = _currentProgress.Value;

      return state;
    }

#endregion

#region Implementation of IHandleEventMessage

    /// <summary>
    /// Explicit interface implementation that forwards the event system's call to the public
    /// abstract Handle that subclasses override.
    /// </summary>
    void IHandleEventMessage<TMessage>.Handle(object sender, TMessage eventMessage)
    {
      Handle(sender, eventMessage);
    }

    public abstract void Handle(object sender, TMessage eventMessage);

#endregion


    /// <summary>
    /// Saved Target and ChestId overwrite those taken from the constructor's parameter, so a
    /// restored condition keeps the target it was saved with.
    /// </summary>
    public void Init(ChestOpenConditionState state)
    {
      _currentProgress.Value = state.CurrentProgress;
      Target = state.Target;
      ChestId = state.ChestId;
    }

  #region Protected methods

    /// <summary>
    /// Called by subclasses after each progress update; with no listener attached nothing happens.
    /// </summary>
    protected void RaiseOnChestOpenConditionEvent(bool isCompleted)
    {
      if (OnChestOpenConditionEvent != null)
      {
        OnChestOpenConditionEvent(this, isCompleted);
      }
    }

  #endregion
  }
}
