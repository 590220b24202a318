/*
 * Fixed score numbers: the match multiplier's base, step and cap, flat bonuses per event, and the
 * label colors ScoreUtils picks by match size.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class ScoreConsts
    {
        /// <summary>
        /// Base and step are both 10, so a multiplier of 10k corresponds to match count k in
        /// ScoreManager.GetMatchCount.
        /// </summary>
        public static readonly int MatchMultiplier = 10;
        public static readonly int MatchMultiplierStep = 10;
        public static readonly int MatchMultiplierMax = 100000;

        public static readonly int PoolScore = 1000;

        public static readonly int DropScore = 100;
        public static readonly int AnimalBonus = 500;
        public static readonly int CageBonus = 500;
        public static readonly int BossBonus = 500;
        public static readonly int NestBonus = 500;

        public static readonly Color[] ScoreLabelColors =
        {
            new Color32(247, 203, 82, 255),
            new Color32(249, 149, 29, 255),
            new Color32(244, 117, 10, 255),
            new Color32(245, 73, 61, 255),
            Color.white
        };
    }
}
