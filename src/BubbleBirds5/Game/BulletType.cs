namespace BubbleBirds5.Game
{
    /// <summary>
    /// What the nest launches. The six colours share their numbers with Birds.Color (casts go
    /// both ways); the powerups come after them, so "(int) type &lt;= 5" means a coloured shot.
    /// </summary>
    public enum BulletType
    {
        Undefined = -1,
        Red = 0,
        Orange = 1,
        Yellow = 2,
        Green = 3,
        Blue = 4,
        Pink = 5,
        TypeFire = 6,
        TypeRainbow = 7,
        TypeBomb = 8
    }
}
