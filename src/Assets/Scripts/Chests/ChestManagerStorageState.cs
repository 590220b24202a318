/*
 * Holds the per-chest controller states that ChestManager saves and loads together.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests.StaticData;

namespace Assets.Scripts.Chests
{
  public class ChestManagerStorageState
  {
    public List<ChestControllerState> ControllerStateList;
  }
}
