/*
 * Measures how far quest objectives advance during one round and reports a quest notification for
 * each one that moved forward. On StartRoundGame it records each current chain-quest objective's
 * ID and progress. On EndRoundGame it reads the objectives again and matches them by ID. Where
 * progress rose, it reports a Notification carrying start, end and target values plus a sprite and
 * title, then clears the record. Objectives come from the service locator's game controller
 * through its quest notification controller, and a missing link anywhere gives an empty list. Init
 * subscribes both handlers and Dispose removes them.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.QuestSystem.Controllers;
using Assets.Scripts.QuestSystem.Interfaces;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.ServiceLocator;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.QuestProgress
{
  /// <summary>
  /// Holds one objective's progress across a round. The UI formats NotificationTitle as a
  /// localization key with the target, and uses the three counts for its label and progress bar.
  /// </summary>
  public class QuestProgressBase
  {
    public int ID;
    public int StartLevelProgress;
    public int EndLevelProgress;
    public int TargetLevelProgress;

    public string ObjectiveSprite;
    public string NotificationTitle;
  }

  public class QuestProgressManager: PermanentSingleton<QuestProgressManager>
  {
    private readonly List<QuestProgressBase> _startLevelQuestInfo = new List<QuestProgressBase>();

    public override void Init()
    {
      GEvents.AddListener<EndRoundGame>(OnEndLevel);
      GEvents.AddListener<StartRoundGame>(OnStartLevel);
    }

    public override void Dispose()
    {
      GEvents.RemoveListener<EndRoundGame>(OnEndLevel);
      GEvents.RemoveListener<StartRoundGame>(OnStartLevel);
    }

    private void OnStartLevel(StartRoundGame e)
    {
      // Clearing first means only the latest round start is compared at the end.
      _startLevelQuestInfo.Clear();
      var questObjectiveInformers = GetActualQuestActivityObjectives();
      foreach (var questObjectiveInformer in questObjectiveInformers)
      {
        _startLevelQuestInfo.Add(new QuestProgressBase()
        {
          ID = questObjectiveInformer.ID,
          StartLevelProgress = questObjectiveInformer.CurrentProgress.Value
        });
      }
    }

    private void OnEndLevel(EndRoundGame e)
    {
      CheckQuestProgress();
    }

    private void CheckQuestProgress()
    {
      if (_startLevelQuestInfo != null)
      {
        var actualQuests = GetActualQuestActivityObjectives();
        if (actualQuests != null)
        {
          foreach (var activity in actualQuests)
          {
            foreach (var questProgress in _startLevelQuestInfo)
            {
              if (activity.ID == questProgress.ID)
              {
                // Only an increase is reported. For example, start 3, now 5 and target 10 produce
                // a notification with 3, 5 and 10, while equal or lower progress reports nothing.
                // An objective that did not exist at round start has no recorded entry, so it is
                // skipped.
                if (activity.CurrentProgress.Value > questProgress.StartLevelProgress)
                {
                  //show animation
                  var startInfo = new QuestProgressBase()
                  {
                    ID = activity.ID,
                    StartLevelProgress = questProgress.StartLevelProgress,
                    EndLevelProgress = activity.CurrentProgress.Value,
                    TargetLevelProgress = activity.Target,
                    ObjectiveSprite = activity.ObjectiveSprite,
                    NotificationTitle = activity.NotificationTitle
                  };

                  var notification = new Notification
                  {
                    notificationType = NotificationType.Quest,
                    customData = startInfo
                  };

                  GEvents.Report(notification);
                }
              }
            }
          }
          // After this, a second EndRoundGame without a new StartRoundGame reports nothing.
          _startLevelQuestInfo.Clear();
        }
      }
    }

    private List<IQuestObjectiveInformer> GetActualQuestActivityObjectives()
    {
      var res = new List<IQuestObjectiveInformer>();
      var controller = ServiceLocator.ServiceLocator.Resolve<IGameController>();

      if (controller != null)
      {
        // If QuestNotification is some other type, the cast gives null and an empty list is
        // returned.
        var notificationController = controller.QuestNotification as QuestNotificationController;
        if (notificationController != null)
        {
          var chainQuest = notificationController.GetChainQuestInformer();
          // A chain quest with no objectives also gives the empty list created above.
          if (chainQuest != null && chainQuest.Objectives.Count > 0)
          {
            res = chainQuest.Objectives;
          }
        }
      }
      return res;
    }
  }
}
