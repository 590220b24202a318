/*
 * Fixed boost amounts: the extra moves granted and the boss damage dealt.
 */
namespace BubbleBirds5.Game
{
    public class BoostConsts
    {
        public const int ExtraMovesCount = 8;
        public const int BossDamage = 20;
    }
}
