/*
 * Holds the fixed set of challenge IDs that the debug panel looks up when it shows only selected
 * challenges.
 */
using UnityEngine;

namespace Assets.Scripts.ChallengeDebugPanel
{
    public static class ChallengeStaticData 
    {
        public static readonly string[] Challenges = new string[]
        {
            "Uncaged", "SwapCity", "SocialChampion", "BlueHero", "Freezing", "PlayLuckyBox", "Nesting", "Superstar"
        };
    }
}
