namespace Assets.Scripts.Chests.StaticData
{
    /// <summary>
    /// Типы применяемых на приложении наград, отличаются от QuestRewardType
    /// </summary>
    public enum ChestRewardType
    {
        /// <summary>
        /// Rewards a chest can grant; these differ from QuestRewardType.
        /// </summary>
        Coins,
        Bomb,
        Rainbow,
        Fire,
        PermanentLives
    }
}
