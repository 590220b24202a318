namespace BubbleBirds5.Game
{
    /// <summary>
    /// Kind of a piece on the board. The order is relied on: the three animals are consecutive in
    /// size order (x1, x3, x7 at 12 to 14), and the chain builder tests ranges of values. Some
    /// kinds are named twice (Default, BoltlessBolt and BirdColored are the simple bird; Animal1,
    /// AnimalSmall, Animal and Element12 the first animal; Animal3 and Element14 the last one).
    /// </summary>
    public enum ElementType
    {
        Undefined = -1,
        BirdSimple = 0,
        Default = BirdSimple,
        BirdColored = BirdSimple,
        BoltlessBolt = BirdSimple,
        BirdCaged = 1,
        BirdMedic = 2,
        BirdZombie = 3,
        BirdMetal = 4,
        BirdIce = 5,
        BirdTornado = 6,
        BirdSpike = 7,
        BirdLightning = 8,
        BirdNest = 9,
        BossX7 = 10,
        Bubble = 11,
        AnimalX1 = 12,
        Animal1 = AnimalX1,
        AnimalSmall = AnimalX1,
        Animal = AnimalX1,
        Element12 = AnimalX1,
        AnimalX3 = 13,
        AnimalX7 = 14,
        Animal3 = AnimalX7,
        Element14 = AnimalX7,
        Wall = 15,
        Flower = 16,
        BirdRainbow = 17,
        RainbowPowerup = 18,
        BombPowerup = 19,
        FirePowerup = 20
    }
}
