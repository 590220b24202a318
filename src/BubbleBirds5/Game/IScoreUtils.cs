/*
 * Declares a colour for a match score and an element type's bonus score.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public interface IScoreUtils
    {
        Color GetMatchScoreColor(int score);
        int GetBonusScore(ElementType type);
    }
}
