/*
 * Plain snapshot of one chest: its id, chest state, open-condition state and type, as produced by
 * ChestController.GetState.
 */
using System;

namespace Assets.Scripts.Chests.StaticData
{
  public class ChestControllerState
  {
    public string ChestId;
    public ChestState State;
    public ChestOpenConditionState ConditionState;
    public ChestType Type;

    public override string ToString()
    {
      string result = string.Format("[{0}]: ChestId: {1}, State: {2}, ConditionState: {3}, Type: {4}", GetType().Name, ChestId, State, ConditionState, Type);
      return result;
    }
  }
}
