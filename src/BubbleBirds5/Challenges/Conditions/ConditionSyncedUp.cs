//_________________________________________________________________Utils
using UnityEngine;


//_________________________________________________________________Mine
using BubbleBirds5.Challenges.Logic;
using CalveVel.Users;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Controller;

namespace BubbleBirds5.Challenges.Conditions
{

    /// <summary>
    /// Gives credit once the current profile user has the Facebook user type. It checks both when
    /// local progress is applied and on each ConnectToFacebook event.
    /// </summary>
    public class ConditionSyncedUp : BaseChallengeCondition
    {
        public override void InitCallback()
        {
            GEvents.AddListener<ConnectToFacebook>(OnChangeState);
            base.InitCallback();
        }
        public override void EndCondition()
        {
            GEvents.RemoveListener<ConnectToFacebook>(OnChangeState);
        }
        public override string GetDesciption(string description)
        {
            // The placeholder is filled with the first reward's number rather than the target.
            // With no rewards, the text is returned unformatted.
            if (Rewards != null && Rewards.Count > 0)
            {
                return string.Format(description, Rewards[0].number);
            }
            return description;
        }
       
        /// <summary>
        /// Checking at startup credits a user who was already connected before this condition
        /// started, with no need for a new event.
        /// </summary>
        public override void ApplyLocalProgress()
        {
            CheckConnectFB();
            base.ApplyLocalProgress();
        }
        void OnChangeState(ConnectToFacebook data = null)
        {
            CheckConnectFB();
        }

        /// <summary>
        /// Only ever sets progress to 1, and nothing here lowers it again. The profile singleton
        /// must exist when this runs.
        /// </summary>
        void CheckConnectFB()
        {
            User user = CalveVel.Helpers.Singleton.PermanentSingleton<ProfileController>.Instance.Current.User;
            var isFB = user != null && user.Type == UserType.Facebook;
            if (isFB)
            {
                CurProgressValue = 1;
            }
        }

    }

}
