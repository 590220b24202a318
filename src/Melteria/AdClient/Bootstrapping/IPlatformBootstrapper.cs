/*
 * Declares an internal source for three ad-client parts: the platform client, its callback
 * listener and a delayed action scheduler.
 */
using Melteria.AdClient.Async;
using Melteria.AdClient.Callbacks;
using Melteria.AdClient.Platforms;

namespace Melteria.AdClient.Bootstrapping {
  internal interface IPlatformBootstrapper {
    IPlatformAdClient PlatformAdClient { get; }
    IAdClientCallbackListener CallbackListener { get; }
    IDelayedActionScheduler Scheduler { get; }
  }
}
