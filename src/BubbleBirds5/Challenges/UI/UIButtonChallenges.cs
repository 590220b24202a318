/*
 * Drives the challenges button. A click opens the challenges popup in whichever of the map and
 * game views exists. While enabled, the button shows the number of completed challenges from
 * ChallengesController and plays one of two animations depending on whether that number is zero.
 * Listeners for completion and state-change events are added in OnEnable and removed in OnDisable,
 * so updates only reach an enabled button.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.GlobalEvents;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Challenges.UI
{
    public class UIButtonChallenges : MonoBehaviour 
    {
        [SerializeField]
        private Animation _anim;
        [SerializeField]
        private UILabel _lbNumberCompletedChallenges;

        #region Buttons logic
        private void OnClick()
        {
            AudioManager.Instance.PlayEffect(AudioManager.ClipType.TapButton);
            // The map and game checks are separate ifs, so if both views exist the popup is shown
            // in both. The game view also requires the pause button to be enabled. The location
            // string records where the popup was opened from.
            if (MapViewController.Exist)
            {
                ChallengesView challengesView = MapViewController.Instance.ChallengesView;
                ChallengesPopupParams popupParams = new ChallengesPopupParams();
                popupParams.location = "Map.Button";
                challengesView.Show(popupParams);
            }
            if (GameViewController.Exist && GameViewController.Instance.View.GameTopView.PauseButtonEnabled)
            {
                ChallengesView challengesView = GameViewController.Instance.ChallengesView;
                ChallengesPopupParams popupParams = new ChallengesPopupParams();
                popupParams.location = "Game.Button";
                challengesView.Show(popupParams);
            }
        }
        #endregion

        #region EventListeners
        void OnEnable()
        {
            // Refreshes at once because events raised while the button was disabled were not
            // received.
            CheckNumberCompletedChallenges();
            GEvents.AddListener<GE_Challenges.CompleteChallenge>(CheckNumberCompletedChallenges);
            GEvents.AddListener<GE_Challenges.ChangeStateChallenges>(OnChangeStateChallenges);
        }

        void OnDisable()
        {
            GEvents.RemoveListener<GE_Challenges.CompleteChallenge>(CheckNumberCompletedChallenges);
            GEvents.RemoveListener<GE_Challenges.ChangeStateChallenges>(OnChangeStateChallenges);
        }

        /// <summary>
        /// param defaults to null so the method works both as the completion listener and as a
        /// direct call.
        /// </summary>
        private void CheckNumberCompletedChallenges(GE_Challenges.CompleteChallenge param = null)
        {
            int numberComplete = ChallengesController.Instance.NumberCurrentCompleteChallenges;
            _lbNumberCompletedChallenges.text = numberComplete.ToString();

            SwitchStateUIButton(numberComplete != 0);
        }

        private void OnChangeStateChallenges(GE_Challenges.ChangeStateChallenges param = null)
        {
            CheckNumberCompletedChallenges();
        }       
        #endregion

        private void SwitchStateUIButton(bool existCompletedChallenges)
        {
            // StopAll stops any other clip first. A count of 0 plays WaitComplete; any other count
            // plays ShowCompleted.
            if (existCompletedChallenges)
                _anim.Play("ShowCompleted", PlayMode.StopAll);
            else
                _anim.Play("WaitComplete", PlayMode.StopAll);
        }
    }
}
