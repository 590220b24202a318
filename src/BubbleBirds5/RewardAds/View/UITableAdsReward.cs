/*
 * Drives a table of reward boxes for a rewarded-ad lottery through the StateAdsReward states.
 * SetDataReward lazily clones one box per anchor and fills it with data. SetStateAllRewards moves
 * the table and every box into a state, and each table state schedules its next visual step with a
 * string-named Invoke or a coroutine: pre-show hides the rewards and plays the mix, choose makes
 * random boxes jump, and after-choose waits before announcing the result. When a box is tapped,
 * the reward from RewardsAdsController is forced onto it, and events tell the owner about the
 * choice and the end of the show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.RewardAds.Controller;
using BubbleBirds5.RewardAds.Model;
using Controller;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.RewardAds.View
{
    public class UITableAdsReward : MonoBehaviour
    {
        public event Action onEndPreShow;
        public event Action onChoosedReward;
        public event Action<DataItemRewardAds> onEndAnimShowReward;

        [SerializeField] private UIItemAdsReward exampleBtn;
        [SerializeField] private Animator anim; //аниматор стола или доски
        [SerializeField] private ParticleSystem particleMix;
        [SerializeField] private ParticleSystem particleSuperReward;
        [SerializeField] private List<Transform> pointReward = new List<Transform>();

        /// <summary>
        /// Boxes in list order; an index here decides which data entry a box receives in
        /// SetDataReward, and RandomMixBtn reorders this list without moving the boxes themselves.
        /// </summary>
        private List<UIItemAdsReward> listBtnAdsReward = new List<UIItemAdsReward>();
        private StateAdsReward curStateTable;
        /// <summary>
        /// Index of the box that jumped last, so the next jump lands on a different box.
        /// </summary>
        private int oldNumJump = -1;
        private DataItemRewardAds ourReward;

        /// <summary>
        /// Set once the mix has started, so OnStartMixBox acts only once per pre-show; entering
        /// pre-show clears it.
        /// </summary>
        private bool isEndPreshow;

        public StateAdsReward StateTable => curStateTable;

        public void SetDataReward(List<DataItemRewardAds> data)
        {
            // Boxes are created on first use only, one per pointReward anchor.
            if (listBtnAdsReward.Count == 0)
                Init();

            for (int i = 0; i < listBtnAdsReward.Count; i++)
            {
                // When there are fewer data entries than boxes, the extra boxes get null; entries
                // beyond the box count are ignored.
                DataItemRewardAds d = i >= data.Count ? null : data[i];
                listBtnAdsReward[i].SetDataReward(d);
            }
        }

        public void SetStateAllRewards(StateAdsReward val)
        {
            SetStateTable(val);
            for (int i = 0; i < listBtnAdsReward.Count; i++)
                listBtnAdsReward[i].SetState(val);
        }

        public void RandomMixBtn()
        {
            int curElement;
            int randomElem;
            UIItemAdsReward keepReward;
            int max = listBtnAdsReward.Count;

            // Makes twenty swaps of two list positions. With two or more boxes, the first index
            // comes from GetRandomElement(0, max) and so is never 0, and the second always differs
            // from the first. With one box, both indexes are 0 and the swap changes nothing.
            for (int i = 0, c = 20; i < c; i++)
            {
                curElement = GetRandomElement(0, max);
                randomElem = GetRandomElement(curElement, max);
                keepReward = listBtnAdsReward[curElement];

                listBtnAdsReward[curElement] = listBtnAdsReward[randomElem];
                listBtnAdsReward[randomElem] = keepReward;
            }
        }

        public void SkipStep()
        {
            // From pre-show, cancels the pending 4-second timer and starts the mix at once.
            if (curStateTable == StateAdsReward.preShowReward)
            {
                CancelInvoke("OnStartMixBox");
                OnStartMixBox();
            }

            // After a choice, cancels the 9-second wait and raises the end-of-show event now.
            if (curStateTable == StateAdsReward.afterChooseReward)
            {
                CancelInvoke("OnEndShowReward");
                OnEndShowReward();
            }
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
            CancelAllMethods();
        }

        /// <summary>
        /// Cancels by string name, so each name here must match a method scheduled elsewhere in
        /// this class; renaming one breaks both its schedule and its cancel.
        /// </summary>
        private void CancelAllMethods()
        {
            CancelInvoke("OnStartMixBox");
            CancelInvoke("OnEndShowReward");
            CancelInvoke("OnEndHideReward");
            CancelInvoke("TryPlaySuperRewardPartice");
            StopCoroutine("RandomJumpBox");
        }

        private void Init()
        {
            exampleBtn.gameObject.SetActive(false);

            for (int i = 0; i < pointReward.Count; i++)
                listBtnAdsReward.Add(CreateBtn(pointReward[i]));
        }

        /// <summary>
        /// Returns a random index in [0, max) that differs from curElement when max is above 1: a
        /// roll equal to curElement moves up by one and wraps past the end to 0. Example: max 3,
        /// curElement 2, roll 2 gives 3, which wraps to 0. For max of 1 or less, curElement comes
        /// back unchanged.
        /// </summary>
        private int GetRandomElement(int curElement, int max)
        {
            if (max > 1)
            {
                int res = UnityEngine.Random.Range(0, max);
                if (res == curElement)
                    res++;
                if (res >= max)
                    res = 0;

                return res;
            }

            return curElement;
        }

        private void SetStateTable(StateAdsReward val)
        {
            // Repeating the current state does nothing, so a second call neither restarts the jump
            // coroutine nor reschedules a timer.
            if (curStateTable == val)
                return;

            curStateTable = val;

            switch (val)
            {
                // Resets the last round: stops both particle systems, forgets the chosen reward
                // and clears the mix guard. It then starts the mix 4 seconds later.
                case StateAdsReward.preShowReward:
                    if (particleSuperReward != null) particleSuperReward.Stop();
                    particleMix.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                    ourReward = null;
                    isEndPreshow = false;
                    anim.SetTrigger("PreShow");
                    Invoke("OnStartMixBox", 4);
                    break;

                case StateAdsReward.shooseReward:
                    StartCoroutine("RandomJumpBox");
                    break;

                case StateAdsReward.afterChooseReward:
                    Invoke("OnEndShowReward", 9);
                    break;

                case StateAdsReward.none:
                    anim.SetTrigger("Default");
                    particleMix.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                    break;

                default:
                    break;
            }
        }

        private IEnumerator RandomJumpBox()
        {
            // The state is checked only after each one-second wait and its jump, so leaving
            // shooseReward ends the loop after at most one more jump.
            while (curStateTable == StateAdsReward.shooseReward)
            {
                yield return new WaitForSeconds(1);

                int val = UnityEngine.Random.Range(0, listBtnAdsReward.Count);

                // Applies the same avoid-repeat rule as GetRandomElement; for example, with 4
                // boxes and a last jump of 3, a roll of 3 becomes 0.
                if (oldNumJump == val)
                    val++;

                if (val >= listBtnAdsReward.Count)
                    val = 0;

                oldNumJump = val;

                listBtnAdsReward[val].Jump();
            }
        }

        private void StopRandomJump()
        {
            StopCoroutine("RandomJumpBox");
        }

        private UIItemAdsReward CreateBtn(Transform parent)
        {
            // The clone is parented to the anchor and reset to unit scale and zero local position
            // so it sits on it. It is activated explicitly because the template is hidden.
            GameObject obj = Instantiate(exampleBtn.gameObject, parent);
            NGUITools.SetActive(obj, true);
            UIItemAdsReward newBtn = obj.GetComponent<UIItemAdsReward>();
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            newBtn.Init();
            newBtn.onChooseItem += OnChooseItemReward;

            return newBtn;
        }

        private void OnStartMixBox()
        {
            // Both the 4-second timer and SkipStep can reach here; the flag keeps the hide-and-mix
            // sequence from running twice.
            if (isEndPreshow)
                return;

            isEndPreshow = true;

            for (int i = 0; i < listBtnAdsReward.Count; i++)
            {
                UIItemAdsReward item = listBtnAdsReward[i];
                item.StartAnimHideReward();
            }

            // The mix starts 0.7 seconds after the boxes begin hiding their rewards.
            Invoke("OnEndHideReward", .7f);
        }

        private void OnEndHideReward()
        {
            StartAnimMix();
        }

        private void OnChooseItemReward(UIItemAdsReward chooseBtn)
        {
            StopRandomJump();

            // The player's reward comes from the controller, not from the data of the tapped box.
            ourReward = RewardsAdsController.Instance.CurReward;

            // Finds the box currently showing that reward. Example: the tapped box holds coins and
            // another box holds the controller's energy reward; that other box takes the coins and
            // the tapped box takes the energy, so the swap keeps the same set of rewards on the
            // table.
            UIItemAdsReward equalDataBtn = listBtnAdsReward.Find((val) => val.DataReward != null && val.DataReward.Equals(ourReward));

            if (equalDataBtn != null && equalDataBtn != chooseBtn) //если попали не на награду котоаря должна упасть перезаливаем ее на игрока
                equalDataBtn.SetDataReward(chooseBtn.DataReward);

            chooseBtn.SetDataReward(ourReward);

            // Logs the reward type name and its number joined by an underscore.
            AnalyticsController.Instance.LogRandomboxOpened(ourReward.type.ToString() + "_" + ourReward.number);

            // The super-reward check runs 3 seconds later, against ourReward as it is at that
            // time.
            Invoke("TryPlaySuperRewardPartice", 3);

            if (onChoosedReward != null) onChoosedReward();
        }

        private void TryPlaySuperRewardPartice()
        {
            // These particles are optional; they play only when assigned and when the controller
            // marks the chosen reward as super.
            if (particleSuperReward != null && RewardsAdsController.IsSuperReward(ourReward))
                particleSuperReward.Play(true);
        }

        private void StartAnimMix()
        {
            AudioManager.Instance.PlayEffect(AudioManager.ClipType.LotteryMix);
            particleMix.Play(true);
            anim.SetTrigger("Mix");
        }

        private void OnEndPreShowReward()
        {
            Invoke("EndPreShow", 0.1f);
        }

        private void EndPreShow()
        {
            if (onEndPreShow != null)
                onEndPreShow();
        }
        

        /// <summary>
        /// Hands the chosen reward to listeners; it is null if no box was tapped since the last
        /// pre-show.
        /// </summary>
        private void OnEndShowReward()
        {
            if (onEndAnimShowReward != null)
                onEndAnimShowReward(ourReward);
        }
    }
}
