/*
 * A singleton that keeps per-group lists of animated elements and now and then plays an idle clip
 * on one of them. Start creates the only group, animal, and runs a loop that every 1.5 seconds
 * picks one random element that is visible and has finished its current animation, then starts its
 * idle. A registration that comes before Start has created the group is logged as an error and
 * dropped. The loop removes null entries from the list as it goes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Random = UnityEngine.Random;

namespace BubbleBirds5.Game
{
    public class RandomizeIdleManager : Singleton<RandomizeIdleManager>
    {
        public enum TypeRandomGroup
        {
            animal
        }

        /// <summary>
        /// Registered elements keyed by group; Start creates only the animal list.
        /// </summary>
        private Dictionary<TypeRandomGroup, List<GameElementAnimated>> _groupAnim = new Dictionary<TypeRandomGroup, List<GameElementAnimated>>();

        private void Start()
        {
            _groupAnim.Add(TypeRandomGroup.animal, new List<GameElementAnimated>());

            StartCoroutine(RandomizePlayAnim(TypeRandomGroup.animal, 1.5f));
        }

        public void RegisterAnimator(RandomizeIdleManager.TypeRandomGroup group, GameElementAnimated animator)
        {
            if (_groupAnim.ContainsKey(group))
            {
                // Registering the same element twice keeps a single entry.
                if (!_groupAnim[group].Contains(animator))
                {
                    _groupAnim[group].Add(animator);
                }

                return;
            }

            Debug.LogError("No init group");
        }

        public void UnRegisterAnimator(RandomizeIdleManager.TypeRandomGroup group, GameElementAnimated animator)
        {
            if (_groupAnim.ContainsKey(group))
            {
                _groupAnim[group].Remove(animator);
            }
        }

        /// <summary>
        /// Removes the element from every group, for callers that do not know its group.
        /// </summary>
        public void UnRegisterAnimator(GameElementAnimated animator)
        {
            foreach (var ga in _groupAnim)
            {
                if (ga.Value.Contains(animator))
                {
                    ga.Value.Remove(animator);
                }
            }
        }

        private IEnumerator RandomizePlayAnim(TypeRandomGroup group, float timer)
        {
            // The list reference is taken once, so elements registered later are still seen
            // through this same list.
            var listAnim = _groupAnim[group];
            List<GameElementAnimated> visualActive = new List<GameElementAnimated>();
            while (true)
            {
                visualActive.Clear();
                if (listAnim.Count > 0)
                {
                    for (int i = 0; i < listAnim.Count; i++)
                    {
                        var anim = listAnim[i];
                        if (anim != null)
                        {
                            if (anim.IsVisible && anim.Animator.IsCompletedAnim)
                            {
                                visualActive.Add(anim);
                            }

                            continue;
                        }

                        // A null entry is removed in place, and i is stepped back so the next
                        // entry, now shifted into slot i, is not skipped. For example, in [A,
                        // null, B], removing at i=1 sets i to 0, and the loop then checks B at
                        // i=1.
                        listAnim.RemoveAt(i);
                        i--;
                    }
                    if (visualActive.Count > 0)
                    {
                        // The integer overload of Random.Range excludes its upper bound, so the
                        // index runs from 0 to Count-1.
                        int ind = Random.Range(0, visualActive.Count);
                        GameElementAnimated anim = visualActive[ind];
                        PlayAnim(group, anim);
                    }
                }
                yield return new  WaitForSeconds(timer);
            }
        }

        private void PlayAnim(TypeRandomGroup group, GameElementAnimated anim)
        {
            anim.StartAnim(GetTypeIdleAnim(anim));
        }

        private int GetTypeIdleAnim(GameElementAnimated anim)
        {
            AnimSourceType sourceAnim = anim.Animator.SourceTypeAnim;
            switch (sourceAnim)
            {
                case AnimSourceType.common:
                    return (int) AnimSubTypeDefault.idle;
            }

            // Any source type other than common gets 0.
            return 0;
        }
    }
}
