/*
 * Open condition that is met once the reported ruby count reaches the target.
 */
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using UnityEngine;

namespace Assets.Scripts.Chests.Controllers
{
  public class CollectRuby: BaseChestOpenConditionController<RubyChangeEventMessage>
  {
    private bool _enableLog = false;

    public CollectRuby(ChestOpenConditionParameter parameter)
      : base(parameter)
    {
    }




#region Overrides of BaseChestOpenConditionController<RubyChangeEventMessage>

    /// <summary>
    /// Uses the absolute Count, not Delta, and caps progress at Target: with Target 50, Count 70
    /// stores 50 and reports completed, while Count 30 stores 30 and reports incomplete. Every
    /// message reports, so falling below the target reports false again.
    /// </summary>
    public override void Handle(object sender, RubyChangeEventMessage changeEventMessage)
    {
      if (_enableLog)
      {
        Debug.LogFormat("[{0}] Handle RubyChangeEventMessage - OK, Count: {1}, Delta: {2}", GetType().Name, changeEventMessage.Count, changeEventMessage.Delta);
      }

      int count = changeEventMessage.Count;
      if (count >= Target)
      {
        _currentProgress.Value = Target;
        RaiseOnChestOpenConditionEvent(true);
      }
      else
      {
        _currentProgress.Value = count;
        RaiseOnChestOpenConditionEvent(false);
      }
    }

#endregion
  }
}
