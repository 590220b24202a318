using BubbleBirds5.Game;

namespace BubbleBirds5.GlobalEvents
{
    /// <summary>
    /// The birds a boss may spawn at one stage of its health, with their chances.
    /// </summary>
    public class DataBossSpawn
    {
        public DataBossSpawnBird[] AllBirds = new DataBossSpawnBird[0];
    }
}
