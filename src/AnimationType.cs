/// <summary>
/// Board effects played by GameElementEffects. The first seventeen are its pool keys and index its
/// counters, so they stay 0 to 16 in this order. The component message processors name the same
/// effects under their animation names (blocker_* and SingleAmim); the score popup of a bomb or top
/// hit takes the score effect's parameters ("score", "textColor"), so PopupText names that effect.
/// </summary>
public enum AnimationType
{
    CloudDismiss = 0,
    SimpleBirdBlowup,
    ElectroBirdBlowup,
    MetallBirdBlowup,
    IceBirdBlowup,
    ZombieBirdBlowup,
    TornadoBirdBlowup,
    SpikeBirdBlowup,
    ElectroBirdIdle,
    IceBirdIdle,
    ScoreAnimation,
    SarcophagusDestroy,
    ChainLockUnlock,
    ChainLinkBreak,
    IceBirdUpdate,
    MedicBirdBlowup,
    BossDamage,
    Flower,

    blocker_cloud_disappear = CloudDismiss,
    blocker_sarcophagus_switch = SarcophagusDestroy,
    blocker_lock_switch = ChainLockUnlock,
    SingleAmim = ChainLinkBreak,
    PopupText = ScoreAnimation
}
