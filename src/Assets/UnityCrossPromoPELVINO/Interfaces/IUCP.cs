using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    /// <summary>
    /// Cross-promo entry point: executes app actions and publishes events.
    /// </summary>
    public interface IUCP : UCP_IApplicationActionsExecutor,
      UCP_IEventsPublisher<UCP_EventArgsGeneric<UCP_IEventIdentifier>>
    {
        /// <summary>
        /// Gets uri to left side menu. Desktop side SDK use web view object with this uri
        /// </summary>
        string UCPWindowUri { get; }
        /// <summary>
        /// Gets boolean flag if left side menu is enabled. True - left side menu is drawed and can be used
        /// </summary>
        bool UCPWindowIsEnabled { get; }
        /// <summary>
        /// Selects the platform type used by the cross-promo module.
        /// </summary>
        void SetPlatformType(PlatformTypeEnum platformType);
    }
}
