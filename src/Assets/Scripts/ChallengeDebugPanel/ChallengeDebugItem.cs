/*
 * Shows one challenge's ID and title as a row of the debug panel and reports clicks on its
 * complete button. It passes the row itself, so a listener can read the row's Challenge.
 */
using System;
using System.Security.Cryptography;
using BubbleBirds5.GlobalEvents;
using UnityEngine;
using DG.Tweening;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using BubbleBirds5.Challenges.Logic;

namespace Assets.Scripts.ChallengeDebugPanel
{
    public class ChallengeDebugItem : MonoBehaviour
    {
        [SerializeField] private UILabel _challengeID;
        [SerializeField] private UILabel _challengeName;
        [SerializeField] private UIButton _completeChallengeButton;

        public event Action<ChallengeDebugItem> OnCompleteChallengeButtonClickEvent;
        public Challenge Challenge { get; private set; }
        
        /// <summary>
        /// Must be given a challenge before the labels are filled; the challenge stays exposed
        /// through Challenge for whoever handles the click event.
        /// </summary>
        public void Initialize(Challenge challenge)
        {
            Challenge = challenge;
            _challengeID.text = challenge.ID;
            _challengeName.text = challenge.Title;
        }

        private void Start()
        {
            // The click handler is attached in Start, so a click raises the event only after Unity
            // has run Start for this row.
            _completeChallengeButton.onClick.Add(new EventDelegate(OnCompleteChallengeButtonClickHandler));
        }

        private void OnCompleteChallengeButtonClickHandler()
        {
            OnCompleteChallengeButtonClickEvent?.Invoke(this);
        }
    }
}
