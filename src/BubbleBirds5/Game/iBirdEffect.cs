namespace BubbleBirds5.Game
{
    /// <summary>
    /// Marks a pooled board effect; BirdEffectBase declares what an effect does.
    /// </summary>
    public interface iBirdEffect
    {
    }
}
