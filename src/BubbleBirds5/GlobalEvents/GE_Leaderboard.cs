/*
 * Global event requesting a leaderboard, with a callback that receives the data, a flag for using
 * expired data and a level id that defaults to empty.
 */
using System;
using BubbleBirds5.Leaderboard;

namespace BubbleBirds5.GlobalEvents
{    
    public class GE_Leaderboard
    {
        public sealed class GetLeaderboard : GlobalEvent
        {
            public Action<BubbleBirds5.Leaderboard.DataCashLeaderboard> onCompleted;
            public bool useExpiredLeaderboard;

            public string idLevel = string.Empty;
        }
    }
}
