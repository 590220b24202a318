/*
 * Shows one collection reward slot at the end of a round. It switches between an open and a closed
 * object, sets the collection skin and the item icon, and runs an idle animation only while the
 * slot is selected. UpdateState must run before any other call, because SetOpenState reads the
 * stored award data. AnimOpenCollection plays the opening effect and animation, then calls back
 * after a fixed delay. It does not switch the open and closed objects itself; that happens on the
 * next UpdateState.
 */
using BubbleBirds5.Collections.View;
using BubbleBirds5.SpineAnim;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;

namespace BubbleBirds5.Collections.Logic.Game
{
    public class CollectionRewardView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _closeState;
        [SerializeField]
        private GameObject _openState;
        [SerializeField]
        private SkeletonAnimation _animCollection;
        [SerializeField]
        private CollectionSkinSwitcher _iconCollection;
        [SerializeField]
        private SpineAnimManager _idleManager;
        [SerializeField]
        private UISprite _iconCollectionItem;
        [SerializeField]
        private ParticleSystem _fxOpenCollection;
        private CollectionAwardData _awardData;
        /// <summary>
        /// Seconds to wait after the open animation starts before the callback runs.
        /// </summary>
        private float _delayAfterOpenCandy = 0.7f;


        /// <summary>
        /// Stores the data first, so SetOpenState can read its collection and item. The idle
        /// animation stays enabled only for the selected slot.
        /// </summary>
        public void UpdateState(CollectionAwardData awardData)
        {
            _awardData = awardData;

            bool isOpen = _awardData.State == CollectionItemState.open;
            SetOpenState(isOpen);

            _idleManager.enabled = _awardData.IsSelected;
        }

        public void AnimOpenCollection(Action onComplete)
        {
            StartCoroutine(AnimChangeState(onComplete));
        }

        private void SetOpenState(bool isOpen)
        {
            _iconCollection.SetSkin(_awardData.Collection);
            // Builds the sprite name in steps: the collection item becomes a reward type, then a
            // shop string, then an icon name.
            _iconCollectionItem.spriteName = Helper.SpriteManager.GetIconName(BubbleBirds5.Controller.Shop.ShopConverter.ToStr(Logic.Converter.CollectionConverter.ToRewardType(_awardData.CollectionItem)));

            NGUITools.SetActive(_openState, isOpen);
            NGUITools.SetActive(_closeState, !isOpen);
        }

        private IEnumerator AnimChangeState(Action onComplete)
        {
            // The idle animation is turned off so it cannot override the opening animation.
            _idleManager.enabled = false;
            if (_fxOpenCollection != null)
            {
                _fxOpenCollection.Play(true);
            }
            SpineAnimHelper.PlayAnim(_animCollection, "Candy_ChangeIcon");
            // The caller goes on only after this delay, not after the animation ends.
            yield return new WaitForSeconds(_delayAfterOpenCandy);
            if (onComplete != null) onComplete.Invoke();
        }
    }
}
