/*
 * Lists challenges as UIScrollBtnChallenge rows, taking active or finished challenges from
 * ChallengesController according to isActiveChallenges. Each row receives that flag before its
 * data is bound, and the data is ordered through the SortData override. The scroll position is
 * reset once, shortly after the first enable.
 */
using BubbleBirds5.Challenges.Logic;
using System.Collections.Generic;
using System;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.Challenges.UI
{
    public class UIScrollChallenges : UIBaseScroll<UIScrollBtnChallenge, Challenge>
    {
        [SerializeField]
        private UIPanel panelScroll;

        public bool isActiveChallenges = true;

        private List<Challenge> curChallenges = new List<Challenge>();
        private bool _firstShow = true;

        public void Refresh()
        {
            UpdateScroll();
        }

        void OnEnable()
        {
            if (_firstShow)
            {
                _firstShow = false;
                // Invoke calls the method by name, so renaming ResetScrollPosition silently stops
                // this delayed reset.
                Invoke("ResetScrollPosition", 0.1f);
            }
        }

        public void UpdatePanel()
        {
            panelScroll.Refresh();
            panelScroll.SetDirty();
        }

        [ContextMenu("Reset position")]
        public void ResetScrollPosition()
        {
            UIScrollView scroll = panelScroll.GetComponent<UIScrollView>();
            scroll.ResetPosition();
            grid.Reposition();
            grid.repositionNow = true;
        }

        protected override List<Challenge> Data
        {
            get
            {
                return isActiveChallenges ? ChallengesController.Instance.CurrentActiveChallenges : ChallengesController.Instance.CurrentEndChallenges;
            }
        }

        protected override void UpdateDataButton(UIScrollBtnChallenge button, Challenge data)
        {
            // Init must precede the base call so the row knows which condition to show when its
            // data is bound.
            button.Init(isActiveChallenges);
            base.UpdateDataButton(button, data);
        }

        protected override void SortData(List<Challenge> data)
        {
            if (isActiveChallenges)
            {
                // Complete challenges come first, because the negated bool comparison puts true
                // before false. Ties go to the higher percentCompleted, e.g. 0.8 before 0.3.
                data.Sort((x, y) =>
                {
                    var value = -x.ActiveCondition.IsCompleteCondition.CompareTo(y.ActiveCondition.IsCompleteCondition);
                    if (value == 0)
                    {
                        value = -x.ActiveCondition.ProgressCondition.percentCompleted.CompareTo(y.ActiveCondition.ProgressCondition.percentCompleted);
                    }
                    return value;
                }
                );
            }
            else
            {
                data.Sort((x, y) =>
                    {
                        // Finished challenges are ordered by completed level, highest first.
                        return -x.CompletedCondition.Level.CompareTo(y.CompletedCondition.Level);
                    }
                );
            }
        }
	}
}
