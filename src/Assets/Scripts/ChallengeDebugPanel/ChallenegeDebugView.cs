/*
 * A debug popup that lists challenges, with one item per challenge instantiated from a prefab
 * under a grid. Initialize and AddItem create items and subscribe to each item's complete button.
 * Those clicks are forwarded as OnCompleteChallengeButtonClickEvent with the item's challenge.
 * RemoveItem finds an item by challenge ID, unsubscribes and destroys it, then repositions the
 * grid after a half-second delay. Both the close and OK buttons raise OnCloseButtonClickEvent, and
 * the popup deactivates itself in Start through AfterHide.
 */
using BubbleBirds5.Challenges.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.View.Popups;

namespace Assets.Scripts.ChallengeDebugPanel
{
    public class ChallenegeDebugView : PopupAnimated
    {
        private const float DELAYED_TIME = 0.5f;

        [SerializeField]
        private UIGrid _parentForItem;

        [SerializeField]
        private GameObject _prefabForItem;

        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private UIButton _okButton;

        public event Action<Challenge> OnCompleteChallengeButtonClickEvent;

        public event Action OnCloseButtonClickEvent;

        /// <summary>
        /// Kept in step with the grid's children. RemoveItem searches this list by challenge ID.
        /// </summary>
        private readonly List<ChallengeDebugItem> _challengeDebugItems = new List<ChallengeDebugItem>();

        public void Initialize(List<Challenge> challengesList)
        {
            for (int i = 0; i < challengesList.Count; i++)
            {
                Challenge challenge = challengesList[i];

                ChallengeDebugItem item = CreateItem(challenge);

                _challengeDebugItems.Add(item);
            }

            // Repositions once after all items are added rather than after each one.
            _parentForItem.Reposition();
        }

        public void RemoveItem(string challengeID)
        {
            ChallengeDebugItem item = GetChallengeItemByChallengeID(challengeID);

            // Unknown IDs are ignored.
            if (item == null)
            {
                return;
            }

            _challengeDebugItems.Remove(item);
            item.OnCompleteChallengeButtonClickEvent -= OnChallengeCompleteCuttonClickHandler;
            Destroy(item.gameObject);

            // Restarting the delay means several quick removals produce a single reposition, half
            // a second after the last one.
            StopAllCoroutines();
            // Destroy takes effect only at the end of the frame, so an immediate Reposition would
            // still lay out the removed item.
            StartCoroutine(DelayedAction(DELAYED_TIME, _parentForItem.Reposition));
        }


        public void AddItem(Challenge challenge)
        {
            ChallengeDebugItem item = CreateItem(challenge);

            _challengeDebugItems.Add(item);
            _parentForItem.Reposition();
        }

        public override void BeforeShow()
        {
            // Reactivates the popup object, which AfterHide switched off.
            NGUITools.SetActive(gameObject, true);
        }

        public override void AfterHide()
        {
            base.AfterHide();
            NGUITools.SetActive(gameObject, false);
        }

        void Start()
        {
            _closeButton.onClick.Add(new EventDelegate(OnCloseButtonClickHandler));
            _okButton.onClick.Add(new EventDelegate(OnCloseButtonClickHandler));

            // Hides the popup at start-up, so it stays inactive until BeforeShow runs.
            AfterHide();
        }

        void Update()
        {
        }

        private void OnDestroy()
        {
            _closeButton.onClick.Clear();
            _okButton.onClick.Clear();
        }

        private ChallengeDebugItem CreateItem(Challenge challenge)
        {

            GameObject gameObject = Instantiate(_prefabForItem, _parentForItem.transform);
            // The prefab may be stored inactive, so each copy is switched on explicitly.
            gameObject.SetActive(true);
            gameObject.name = challenge.ID;

            ChallengeDebugItem item = gameObject.GetComponent<ChallengeDebugItem>();
            item.Initialize(challenge);
            // RemoveItem removes this subscription before destroying the item.
            item.OnCompleteChallengeButtonClickEvent += OnChallengeCompleteCuttonClickHandler;

            return item;
        }

        private ChallengeDebugItem GetChallengeItemByChallengeID(string challengeID)
        {
            // Returns the first item whose challenge ID matches, or null when none does.
            ChallengeDebugItem result = _challengeDebugItems.Find(challengeItem => challengeItem.Challenge.ID.Equals(challengeID));
            return result;
        }


        private void OnChallengeCompleteCuttonClickHandler(ChallengeDebugItem challengeDebugItem)
        {
            if (OnCompleteChallengeButtonClickEvent != null)
            {
                OnCompleteChallengeButtonClickEvent(challengeDebugItem.Challenge);
            }
        }


        private void OnCloseButtonClickHandler()
        {
            if (OnCloseButtonClickEvent != null)
            {
                OnCloseButtonClickEvent();
            }
        }

        private IEnumerator DelayedAction(float delay, Action action)
        {
            // WaitForSeconds counts scaled game time.
            yield return new WaitForSeconds(delay);

            if (action != null)
            {
                action();
            }
        }
    }
}
