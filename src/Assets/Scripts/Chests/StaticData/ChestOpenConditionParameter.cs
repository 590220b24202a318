/*
 * Configured settings for a chest's open condition: title, integer target, chest id and condition
 * type.
 */
using System;

namespace Assets.Scripts.Chests.StaticData
{
  public class ChestOpenConditionParameter
  {
    public string Title;
    public int Target;
    public int ChestId;
    public ChestOpenConditionType Type;


    public override string ToString()
    {
      string result = string.Format("[{0}] Title: {1}, Target: {2}, ChestId: {3}, OpenConditionType: {4}", GetType().Name, Title, Target, ChestId, Type);
      return result;
    }
  }
}
