/*
 * Builds a hidden debug panel that lists challenges which are not yet complete, and opens it after
 * five quick taps anywhere. Start fills the view from ChallengesController and then hides it,
 * while Update counts mouse-button taps that fall within half a second of each other. After that,
 * global events keep the list current: a completed challenge is removed by ID, and a challenge
 * whose state changes to an incomplete condition is added. The panel's complete button completes
 * the chosen challenge, and its close button hides the view. Every callback returns early unless
 * _useDebugPanel is true.
 */
using System.Collections.Generic;
using BubbleBirds5;
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using UnityEngine;
using DG.Tweening;

namespace Assets.Scripts.ChallengeDebugPanel
{
    public class ChallengeDebugController : MonoBehaviour
    {
        /// <summary>
        /// Longest gap, in seconds, allowed between two taps of one sequence; a longer pause makes
        /// Update reset the count.
        /// </summary>
        private const float DELTA_TIME_BETWEEN_TAP = 0.5f;
        private const int NECESSARY_TAP_COUNT = 5;
        
        [SerializeField] private ChallenegeDebugView _challenegeDebugView;
        
        /// <summary>
        /// Taps counted in the current fast sequence; it goes back to zero when the panel opens or
        /// the gap runs out.
        /// </summary>
        private int _tapCounter = 0;
        /// <summary>
        /// Seconds since the last accepted tap, grown by Time.deltaTime every frame.
        /// </summary>
        private float _timerCounter;
        private bool _useDebugPanel;
        /// <summary>
        /// Chooses between listing every challenge held by ChallengesController and listing only
        /// the IDs in ChallengeStaticData.
        /// </summary>
        private bool _useAllChallenges = true;

        void Start()
        {
            // The flag is assigned before the check, so Subscribe and the list build run only when
            // it is true; OnDestroy tests the same flag so that Unsubscribe pairs with Subscribe.
            _useDebugPanel = false;
            if(!_useDebugPanel)
                return;
            
            Subscribe();
            
            var challenges = _useAllChallenges ? PrepareAllChallengeList() : PrepareNecessaryChallengeList();
            _challenegeDebugView.Initialize(challenges);
            
            // The view is filled first and then hidden; it appears only when the tap sequence
            // calls ShowChallengeDebug.
            _challenegeDebugView.Hide();
        }

        private void OnDestroy()
        {
            if(!_useDebugPanel)
                return;
            
            Unsubscribe();
        }

        void Update()
        {
            if(!_useDebugPanel)
                return;
            
            if(Input.GetMouseButtonDown(0))
            {
                // The first tap of a sequence zeroes the timer, so it is always accepted however
                // long the pause before it was.
                if(_tapCounter == 0)
                {
                    _timerCounter = 0;
                }   
                
                // Example: taps at 0.0, 0.3, 0.6, 0.9 and 1.2 seconds are each under 0.5 s apart,
                // so the counter reaches 5 on the last tap, the panel opens and both counters
                // restart.
                if(_timerCounter < DELTA_TIME_BETWEEN_TAP)
                {
                    _timerCounter = 0;
                    _tapCounter++;
                    if(_tapCounter >= NECESSARY_TAP_COUNT)
                    {
                        ShowChallengeDebug();
                        _timerCounter = 0;
                        _tapCounter = 0;
                    }
                }
            }
            
            // Timing runs after the tap check, so the gap measured for the next tap includes this
            // frame. With taps at 0.0 and 0.7 s, the counter drops to zero once the pause passes
            // 0.5 s, and the second tap then starts a new sequence at 1.
            _timerCounter += Time.deltaTime;
            if(_timerCounter > DELTA_TIME_BETWEEN_TAP && _tapCounter > 0)
            {
                _tapCounter = 0;
            }
        }

        private void ShowChallengeDebug()
        {
            _challenegeDebugView.Show();
        }

        private void Subscribe()
        {
            _challenegeDebugView.OnCompleteChallengeButtonClickEvent += OnCompleteChallengeButtonClickHandler;
            _challenegeDebugView.OnCloseButtonClickEvent += OnCloseButtonCLickHandler;
            GEvents.AddListener<GE_Challenges.CompleteChallenge>(OnChallengeCompleteHandler);
            GEvents.AddListener<GE_Challenges.ChangeStateChallenges>(OnChallengeStateChangeHandler);
        }
        
        private void Unsubscribe()
        {
            _challenegeDebugView.OnCompleteChallengeButtonClickEvent -= OnCompleteChallengeButtonClickHandler;
            _challenegeDebugView.OnCloseButtonClickEvent -= OnCloseButtonCLickHandler;
            GEvents.RemoveListener<GE_Challenges.CompleteChallenge>(OnChallengeCompleteHandler);
            GEvents.RemoveListener<GE_Challenges.ChangeStateChallenges>(OnChallengeStateChangeHandler);
        }

        /// <summary>
        /// The click does not remove the row itself; removal happens when the CompleteChallenge
        /// global event reaches OnChallengeCompleteHandler.
        /// </summary>
        private void OnCompleteChallengeButtonClickHandler(Challenge challenge)
        {
            challenge.CompleteCondition();
        }

        private void OnCloseButtonCLickHandler()
        {
            _challenegeDebugView.Hide();
        }

        /// <summary>
        /// Looks up each fixed ID from ChallengeStaticData and keeps the challenge only if its
        /// current condition (the active one, or else the completed one) exists and is not
        /// complete. Returns an empty list when ChallengesController does not exist.
        /// </summary>
        private List<Challenge> PrepareNecessaryChallengeList()
        {
            List<Challenge> result = new List<Challenge>();
            
            if(!ChallengesController.Exist)
                return result;
            
            var manager = ChallengesController.Instance;
            var challenges = ChallengeStaticData.Challenges;
            foreach (var challengeID in challenges)
            {
                var challeng = manager.GetChallengeByID(challengeID);
                var currentCondition = challeng.ActiveCondition ?? challeng.CompletedCondition;
                if (currentCondition != null && !currentCondition.IsCompleteCondition)
                {
                    result.Add(challeng);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Applies the same filter as PrepareNecessaryChallengeList, but to every challenge
        /// ChallengesController holds instead of the fixed ID list.
        /// </summary>
        private List<Challenge> PrepareAllChallengeList()
        {
            List<Challenge> result = new List<Challenge>();
            if(!ChallengesController.Exist)
                return result;
            
            var manager = ChallengesController.Instance;
            var challenges = manager.AllChallenges;
            foreach (var challenge in challenges)
            {
                
                var currentCondition = challenge.ActiveCondition ?? challenge.CompletedCondition;
                if (currentCondition != null && !currentCondition.IsCompleteCondition)
                {
                    result.Add(challenge);
                }
            }
            return result;
        }
        
        private void OnChallengeCompleteHandler(GE_Challenges.CompleteChallenge data)
        {
            _challenegeDebugView.RemoveItem(data.challenge.ID);
        }
        
        /// <summary>
        /// Uses the same filter as the list builders, so only challenges whose current condition is
        /// incomplete are added to the view.
        /// </summary>
        private void OnChallengeStateChangeHandler(GE_Challenges.ChangeStateChallenges data)
        {
            var challenge = data.challenge;
            var currentCondition = challenge.ActiveCondition ?? challenge.CompletedCondition;
            if (currentCondition == null || currentCondition.IsCompleteCondition)
            {
                return;
            }
            _challenegeDebugView.AddItem(challenge);
        }
    }

}
