/*
 * Keeps the list of live chest controllers, one per chest ID, and takes each one from registration
 * to removal. RegisterChest builds a controller from ChestDataBase static data through
 * ChestFactory, posts a ChestRegisterMessage on the global event system, listens to the
 * controller's state changes and starts its open-condition process. Init loads saved state from
 * StorageManager.Chest and restores each chest not yet Done; Pause writes the current state of all
 * held controllers back. A controller leaves the list when it reports Done, so finished chests are
 * no longer saved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.StorageManager;
using Chests.Events;

namespace Assets.Scripts.Chests
{
  #region Inner Implementation

  public class ChestManager : IChestManager, IApplicationPauseable, IChestRegister, IChestInformerHolder
  {
    /// <summary>
    /// Holds at most one controller per ID, since AddChestController refuses duplicates; order is
    /// registration order, which GetActiveChestController relies on.
    /// </summary>
    private readonly List<IChestController> _chestControllers;
    /// <summary>
    /// Created once here and handed to every controller that CreateChestController builds, so all
    /// chests share it.
    /// </summary>
    private readonly IChestRewardApplyController _chestRewardApplyController;


    /// <summary>
    /// Private, so instances come only from Create.
    /// </summary>
    private ChestManager()
    {
      _chestControllers = new List<IChestController>();
      _chestRewardApplyController = ChestFactory.Controllers.CreateChestRewardApplyController();
    }


  #region Implementation of IChestManager

    public bool IsChestStorageExist
    {
      get { return IsChestStorageFileExist(); }
    }

    public static IChestManager Create()
    {
      return new ChestManager();
    }

    /// <summary>
    /// If a controller with this ID is already held, the freshly built one is discarded and no
    /// message, subscription or process start happens, so registering an ID twice changes nothing.
    /// </summary>
    public void RegisterChest(string chestID)
    {
      ChestStaticData chestStaticData = ChestDataBase.GetChestStaticDataByID(chestID);
      IChestController chestController = CreateChestController(chestStaticData);
      bool addResult = AddChestController(chestController);
      if (!addResult)
        return;

      ((IEventNotificationPoster)EventNotificationSystem.EventNotificationSystem.Global).Post(this, new ChestRegisterMessage(chestID));
      // Subscribing before StartProcess means the manager is already listening when the condition
      // first reports.
      SubscribeToChestController(chestController);
      StartOpenChestConditionProcess(chestController);
    }


    public IChestController GetChestController(string chestID)
    {
      // List.Find returns null when no controller has this ID; InitChestManager relies on that to
      // decide whether to register.
      IChestController chestController = _chestControllers.Find(c => c.ID.Equals(chestID));
      return chestController;
    }

  #endregion


  #region Implementation of IChestRegister

    /// <summary>
    /// A null loaded state leaves the controller list untouched.
    /// </summary>
    public void Init()
    {
      ChestManagerStorageState state = LoadStorageStateFromFile();
      InitChestManager(state);
    }

  #endregion

  #region Implementation of IApplicationPauseable

    public void Pause()
    {
      SaveStorageState();
    }

  #endregion


    /// <summary>
    /// Returns the earliest registered controller still held; on an empty list the List indexer
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public IChestController GetActiveChestController()
    {
      IChestController activeChestController = _chestControllers[0];
      return activeChestController;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      foreach (IChestController chestController in _chestControllers)
      {
        ChestControllerState state = chestController.GetState();
        sb.Append(state.ToString());
      }

      // State strings are appended back to back with no separator.
      string result = string.Format("[{0}] State info: {1}", GetType().Name, sb.ToString());
      return result;
    }


  #region Implementation of IChestInformerHolder

    public IChestInformer GetChestInformer(string chestID)
    {
      return GetChestController(chestID);
    }

  #endregion

    /// <summary>
    /// Done states are skipped, so those chests are not brought back. For a chest not yet held,
    /// RegisterChest creates and starts it, then chestController.Init replaces that fresh open
    /// condition with one restored from the saved progress; for a chest already held only Init
    /// runs.
    /// </summary>
    private void InitChestManager(ChestManagerStorageState storage)
    {
      if (storage == null)
        return;

      foreach (ChestControllerState chestControllerState in storage.ControllerStateList)
      {
        if (chestControllerState.State == ChestState.Done)
          continue;

        IChestController chestController = GetChestController(chestControllerState.ChestId);
        if (chestController == null)
        {
          RegisterChest(chestControllerState.ChestId);
          chestController = GetChestController(chestControllerState.ChestId);
        }

        chestController.Init(chestControllerState);
      }
    }

    private ChestManagerStorageState GetState()
    {
      List<ChestControllerState> chestControllerState = GetChestControllersState();
      ChestManagerStorageState state = new ChestManagerStorageState();
      state.ControllerStateList = chestControllerState;

      return state;
    }

    private void SaveStorageState()
    {
      ChestManagerStorageState state = GetState();
      StorageManager.StorageManager.Chest.SaveStateToFile(state);
    }

    private ChestManagerStorageState LoadStorageStateFromFile()
    {
      ChestManagerStorageState state = StorageManager.StorageManager.Chest.LoadStateFromFile();
      return state;
    }

    private IChestController CreateChestController(ChestStaticData chestStaticData)
    {
      var chestController = ChestFactory.Controllers.CreateController(chestStaticData, _chestRewardApplyController);
      return chestController;
    }


    private List<ChestControllerState> GetChestControllersState()
    {
      List<ChestControllerState> result = new List<ChestControllerState>();
      foreach (IChestController chestController in _chestControllers)
      {
        ChestControllerState state = chestController.GetState();
        result.Add(state);
      }

      return result;
    }

    private void SubscribeToChestController(IChestController chestController)
    {
      chestController.OnChestStateChangeEvent += OnChestControllerChestStateChangeHandler;
    }

    private void UnsubscribeFromChestController(IChestController chestController)
    {
      chestController.OnChestStateChangeEvent -= OnChestControllerChestStateChangeHandler;
    }


    /// <summary>
    /// ReadyToApplyReward only stops the condition, so the controller stays held until its reward
    /// is applied; Done stops it, drops this handler and removes it, so later Pause calls no longer
    /// save it. Other states are ignored here.
    /// </summary>
    private void OnChestControllerChestStateChangeHandler(IChestInformer chestInformer, ChestState state)
    {
      IChestController chestController = GetChestController(chestInformer.ID);
      if (state == ChestState.ReadyToApplyReward)
      {
        StopOpenChestConditionProcess(chestController);
      }
      else if (state == ChestState.Done)
      {
        StopOpenChestConditionProcess(chestController);
        UnsubscribeFromChestController(chestController);
        RemoveChestController(chestController);
      }
    }

    private void StartOpenChestConditionProcess(IChestController chestController)
    {
      chestController.StartProcess();
    }

    private void StopOpenChestConditionProcess(IChestController chestController)
    {
      chestController.StopProcess();
    }

    private bool AddChestController(IChestController chestController)
    {
      if (_chestControllers.Exists(controller => controller.ID.Equals(chestController.ID)))
      {
        return false;
      }

      _chestControllers.Add(chestController);
      return true;
    }

    private bool RemoveChestController(IChestController chestController)
    {
      return _chestControllers.Remove(chestController);
    }


    private bool IsChestStorageFileExist()
    {
      return StorageManager.StorageManager.Chest.IsStateFileExist();
    }

  }

#endregion

}
