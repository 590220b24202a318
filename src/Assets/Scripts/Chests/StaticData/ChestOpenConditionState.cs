/*
 * Saved progress of an open condition, written by its GetState and read back by its Init.
 */
namespace Assets.Scripts.Chests.StaticData
{
  public class ChestOpenConditionState
  {
    public int ChestId;
    public int Target;
    public int CurrentProgress;


    public override string ToString()
    {
      string result = string.Format("[{0}]: ChestId: {1}, Target: {2}, CurrentProgress: {3}", GetType().Name, ChestId, Target, CurrentProgress);
      return result;
    }
  }
}
