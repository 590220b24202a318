/*
 * Maps a match score to a label color and an element type to its flat bonus, using the values in
 * ScoreConsts.
 */
using BubbleBirds5.Game;
using UnityEngine;
public class ScoreUtils : IScoreUtils
{
    public Color GetMatchScoreColor(int score)
    {
        int multiplierIndex = 0;
        // Dividing by the base multiplier 10 gives a tier. Scores 10–29 pick color 0, 30–49 color
        // 1, 50–69 color 2, 70–89 color 3, and 90 and above, as well as anything below 10, color
        // 4.
        switch (score / ScoreConsts.MatchMultiplier)
        {
            case 1:
            case 2:
                // Each clamp has constant arguments, so each case always yields the same index.
                multiplierIndex = Mathf.Clamp(0, 0, ScoreConsts.ScoreLabelColors.Length);
                break;
            case 3:
            case 4:
                multiplierIndex = Mathf.Clamp(1, 0, ScoreConsts.ScoreLabelColors.Length);
                break;
            case 5:
            case 6:
                multiplierIndex = Mathf.Clamp(2, 0, ScoreConsts.ScoreLabelColors.Length);
                break;
            case 7:
            case 8:
                multiplierIndex = Mathf.Clamp(3, 0, ScoreConsts.ScoreLabelColors.Length);
                break;
            case 9:
            case 10:
                multiplierIndex = Mathf.Clamp(4, 0, ScoreConsts.ScoreLabelColors.Length);
                break;
            default:
                multiplierIndex = Mathf.Clamp(4, 0, ScoreConsts.ScoreLabelColors.Length);
                break;
        }

        return ScoreConsts.ScoreLabelColors[multiplierIndex];
    }

    /// <summary>
    /// AnimalX1, AnimalX3, AnimalX7, BirdCaged and BossX7 each return their ScoreConsts bonus of
    /// 500; every other element type gives 0.
    /// </summary>
    public int GetBonusScore(ElementType type)
    {
        switch (type)
        {
            case ElementType.AnimalX1:
            case ElementType.AnimalX3:
            case ElementType.AnimalX7:
            {
                return ScoreConsts.AnimalBonus;
            }
            case ElementType.BirdCaged:
            {
                return ScoreConsts.CageBonus;
            }
            case ElementType.BossX7:
            {
                return ScoreConsts.BossBonus;
            }
        }

        return 0;
    }
}
