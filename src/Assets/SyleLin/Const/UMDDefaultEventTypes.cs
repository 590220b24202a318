/*
 * Lists the event kinds accepted by the IUMD.LogEvent overloads that take an enum instead of a
 * string. IUMDBaseEvent.EventType also reports one of these kinds.
 */
namespace Assets.SyleLin.Const
{
    /// <summary>
    /// Members get implicit values counting up from 0 in declaration order. Inserting or reordering
    /// a member changes the integer of every later member, which matters wherever those integers
    /// are stored or sent.
    /// </summary>
    public enum UMDDefaultEventTypes
    {
        /// <summary>
        /// NotSet comes first, so its value is 0. An unassigned field or
        /// default(UMDDefaultEventTypes) therefore holds NotSet.
        /// </summary>
        NotSet,
        AppClosedEvent,
        AppCurrencySpentEvent,
        AppLaunchedEvent,
        AppPausedEvent,
        AppProgressClosedEvent,
        AppPurchaseEvent,
        AppPurchaseVerificationFailedEvent,
        AppResumedEvent,
        AppStartLevelEvent,
        BannerPresentedEvent,
        BoostInfoPresentedEvent,
        BoostUsedEvent,
        CrosspromoJumpTimeAction,
        CrosspromoSetup,
        CurrencyHSPurchaseEvent,
        CurrencyPurchaseEvent,
        ElementsMatchEvent,
        EnergyPurchaseEvent,
        EnergyPurchaseEQEvent,
        FBLoginEvent,
        FacebookClickEvent,
        FailedScreenCloseEvent,
        FailedScreenReplayEvent,
        FortuneWheelOpenEvent,
        FortuneWheelSpinFreeEvent,
        FortuneWheelSpinPaidEvent,
        GearPurchaseEQEvent,
        HiddenTreasureDescriptionOpenedEvent,
        HiddenTreasureFoundEvent,
        HiddenTreasurePurchasedEvent,
        InAppPurchaseEvent,
        InviteSentEvent,
        JewelCrazeEndEvent,
        LevelAttemptedEvent,
        LevelFinishedEvent,
        LevelGroupPresentedEvent,
        LevelInfoPresentedEvent,
        LevelPopupCloseEvent,
        LevelPopupStartEvent,
        LevelUpEvent,
        LoadingGameAttempted,
        PauseScreenCloseEvent,
        PauseScreenPlayEvent,
        PauseScreenPresentedEvent,
        PauseScreenQuitEvent,
        PauseScreenReplayEvent,
        PauseScreenSettingsEvent,
        PleaseReviewEvent,
        SessionTickEvent,
        SettingsClickEvent,
        StoreOpenEvent,
        TutorialEndEvent,
        WinScreenReplayEvent,
        iAPInfoPresentedEvent,
        /// <summary>
        /// SessionStart and SessionEnd come after all the other members, so adding them left every
        /// earlier value unchanged.
        /// </summary>
        SessionStart,
        SessionEnd
    }
}
