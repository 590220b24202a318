/*
 * Extension predicates on ElementType that group element kinds by which game mechanics may act on
 * them, such as zombie eating, rainbow, cloud, sarcophagus, generator mixer and drop. Each is a
 * fixed membership test with no state. Any type not named in a list returns false, so a new
 * element type needs its membership decided in each one.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public static class ElementTypeExtension
    {
        /// <summary>
        /// Covers three animal variants. IsRainbowApplicable reuses this test, so a type added here
        /// also becomes rainbow-applicable.
        /// </summary>
        public static bool IsAnimal(this ElementType type)
        {
            return type == ElementType.AnimalX1 || type == ElementType.AnimalX3 || type == ElementType.AnimalX7;
        }

        /// <summary>
        /// BirdZombie, BirdCaged and Flower are not in this list.
        /// </summary>
        public static bool IsEatableForZombie(this ElementType type)
        {
            return type == ElementType.BirdSimple
                || type == ElementType.BirdLightning
                || type == ElementType.BirdMedic
                || type == ElementType.BirdRainbow
                || type == ElementType.BirdMetal
                || type == ElementType.BirdSpike
                || type == ElementType.BirdIce
                || type == ElementType.BirdTornado;
        }

        /// <summary>
        /// Unlike IsEatableForZombie, this includes zombie and caged birds, animals, Flower and the
        /// three powerups, but not simple, lightning or spike birds.
        /// </summary>
        public static bool IsRainbowApplicable(this ElementType type)
        {
            return type == ElementType.BirdMedic
                || type == ElementType.BirdZombie
                || type == ElementType.BirdMetal
                || type == ElementType.BirdIce
                || type == ElementType.BirdTornado
                || type == ElementType.BirdRainbow
                || type == ElementType.BirdCaged
                || type.IsAnimal()
                || type == ElementType.RainbowPowerup
                || type == ElementType.BombPowerup
                || type == ElementType.FirePowerup
                || type == ElementType.Flower;
        }

        /// <summary>
        /// Of the animals, only AnimalX1 is included; AnimalX3 and AnimalX7 return false.
        /// </summary>
        public static bool IsCloudApplicable(this ElementType type)
        {
            return type == ElementType.BirdCaged
                || type == ElementType.AnimalX1
                || type == ElementType.BirdLightning
                || type == ElementType.BirdSimple
                || type == ElementType.Flower
                || type == ElementType.BirdMetal
                || type == ElementType.BirdIce
                || type == ElementType.BirdSpike
                || type == ElementType.BirdMedic;
        }

        /// <summary>
        /// Includes BirdZombie but not metal, spike, tornado or rainbow birds.
        /// </summary>
        public static bool IsSarcophagusApplicable(this ElementType type)
        {
            return type == ElementType.BirdLightning 
                || type == ElementType.BirdZombie 
                || type == ElementType.BirdIce
                || type == ElementType.BirdSimple
                || type == ElementType.Flower
                || type == ElementType.BirdMedic;
        }

        public static bool IsGeneratorMixerApplicable(this ElementType type)
        {
            return type == ElementType.BirdSimple
                || type == ElementType.Flower
                || type == ElementType.BirdMedic
                || type == ElementType.BirdIce;
        }

        /// <summary>
        /// The only predicate here that includes Bubble.
        /// </summary>
        public static bool IsDropApplicable(this ElementType type)
        {
            return type == ElementType.BirdSimple
                || type == ElementType.BirdZombie
                || type == ElementType.BirdMetal
                || type == ElementType.BirdIce
                || type == ElementType.BirdSpike
                || type == ElementType.Bubble;
        }

        /// <summary>
        /// Counts simple, caged and medic birds plus Flower as colored; ice, metal and the other
        /// birds are not.
        /// </summary>
        public static bool IsColored(this ElementType type)
        {
            return type == ElementType.BirdSimple 
                || type == ElementType.BirdCaged
                || type == ElementType.BirdMedic
                || type == ElementType.Flower;
        }
    }
}
