/*
 * Declares a single parameterless Init entry point that implementers provide.
 */
using UnityEngine;

namespace CalveVel.LeveUpdater {
  public interface ILuController {
    void Init();
  }
}
