/*
 * Declares the kinds of elements a boss works with and fixed integer settings for its action
 * period, spawn count and the count and limits of its extra birds.
 */
using BubbleBirds5.Model.Game.Birds;
namespace BubbleBirds5.Game
{
    public class BossConsts
    {
        public enum ElementType
        {
            BirdRandom,
            BirdLightning,
            BirdMedic,
            BirdZombie,
            BirdMetal,
            BirdSpike,
            BirdIce,
            BirdTornado,
            BirdGood,
            BirdBad,
            BirdZombie5,
            BirdZombie7
        }

        public const int ACTION_PERIOD = 3;
        public const int SPAWN_NUMBER = 3;

        public const int EXTRA_SPAWN_NUMBER = 3;
        /// <summary>
        /// The two limits bound extra birds to a range of 15 to 30.
        /// </summary>
        public const int EXTRA_BIRDS_MIN_LIMIT = 15;
        public const int EXTRA_BIRDS_MAX_LIMIT = 30;
    }
}
