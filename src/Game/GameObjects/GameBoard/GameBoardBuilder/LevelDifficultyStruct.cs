/*
 * Immutable per-level adaptation state: the domain modifier and its step in thousandths of a
 * domain unit, plus the number of losses since the last win.
 */
namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    public struct LevelDifficultyStruct
    {
        public readonly int DomainModifier;
        public readonly int LoseChainLength;
        public readonly int DomainModifierStep;

        public LevelDifficultyStruct(int domainModifier, int loseChainLength, int domainModifierStep)
        {
            DomainModifier = domainModifier;
            LoseChainLength = loseChainLength;
            DomainModifierStep = domainModifierStep;
        }
    }
}
