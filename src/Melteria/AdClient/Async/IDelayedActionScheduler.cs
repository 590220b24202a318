/*
 * Declares a scheduler that runs an action after a delay given in milliseconds as a float.
 */
using System;

namespace Melteria.AdClient.Async {
  public interface IDelayedActionScheduler {
    void Schedule(Action action, float delayMilliseconds);
  }
}
