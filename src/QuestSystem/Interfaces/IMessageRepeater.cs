namespace QuestSystem.Interfaces
{
    /// <summary>
    /// Reposts scene-load messages as quest event checks.
    /// </summary>
    public interface IMessageRepeater
    {
    }
}
