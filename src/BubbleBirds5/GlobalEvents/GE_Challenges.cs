/*
 * Global event payloads for challenges: stars gained, a bird swap, a challenge completing or
 * changing state, sending lives and lucky box plays.
 */
using BubbleBirds5.Challenges.Logic;

namespace BubbleBirds5.GlobalEvents
{
    public class GE_Challenges
    {
        public sealed class GetStars : GlobalEvent
        {
            public int NumberDeltaStars;
            public int NumberOnLevel;
            public bool IsMetaGame;
        }

        public sealed class SwapBird : GlobalEvent
        {
        }	

        public sealed class CompleteChallenge : GlobalEvent
        {
            public Challenge challenge;
        }
        public sealed class ChangeStateChallenges : GlobalEvent
        {
            public Challenge challenge;
        }

        public sealed class SendLives : GlobalEvent
        {
            /// <summary>
            /// Defaults to 1 when the sender does not set it.
            /// </summary>
            public int number = 1;
        }

        public sealed class PlayLuckyBox : GlobalEvent
        {
            public bool isFree;
        }
    }
}
