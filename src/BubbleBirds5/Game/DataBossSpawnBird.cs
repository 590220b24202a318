namespace BubbleBirds5.Game
{
    /// <summary>
    /// One bird the boss may spawn: its name ("Random bird", "Zombie 5", "Ice" ...) and its chance
    /// in percent.
    /// </summary>
    public class DataBossSpawnBird
    {
        public string TypeBird;
        public float ChanceSpawn;
    }
}
