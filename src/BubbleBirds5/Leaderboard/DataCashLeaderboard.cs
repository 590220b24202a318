/*
 * Caches one level's high score table together with its creation time, and lets the local player's
 * row be replaced with newer progress.
 */
using System;
using BubbleBirds5.Controller;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.XSF;
using CalveVel.Model.HighScores;
using CalveVel.Profile.Progress;
using CalveVel.Users;

namespace BubbleBirds5.Leaderboard
{
	public class DataCashLeaderboard
	{
        public ILevelProgress myCurrentLevelProgress = null;
		
		public string idLevel;
		
		public HighScoresTable table;
		
		public DateTime timeCreate;
		
		public DataCashLeaderboard()
		{
			this.timeCreate = DateTime.Now;
		}
		
		/// <summary>
		/// True once more than 60 seconds have passed since construction, measured in local time.
		/// </summary>
		public bool	IsTimeOut
		{
			get
			{
				var sec = DateTime.Now.Subtract(this.timeCreate);
				
				return sec.TotalSeconds > 60;
			}
		}
        public void UpdateMyScore(ILevelProgress progress)
        {
            if (progress == null)
                return;
            
            this.myCurrentLevelProgress = progress;
            
            var user = CalveVel.Helpers.Singleton.PermanentSingleton<ProfileController>.Instance.Current.User;
            var myLocalResult = this.table.GetResult(user.ID);
            
            // Replaces only when the player already has a row and the new points are at least
            // equal. For example, a stored 500 is replaced by 500 but not by 499, and a missing
            // row is never inserted.
            if (myLocalResult != null && myLocalResult.Scores <= progress.Points)
            {
                this.table.Replace(user.ID, progress.ToHighScoreResult(user));
            }
        }

    }
}
