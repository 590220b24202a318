/*
 * One news entry. Setting News copies its text into the label and resizes the label's collider. A
 * click on the background or the text plays the tap sound and raises ItemClicked. NewsPage uses
 * several of these as page tiles and one more as the enlarged view, calling UpdateView to put its
 * scroll view back at the start.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.News;
using BubbleBirds5.Controller;

namespace BubbleBirds5.View.News
{
    /// <summary>
    /// Single news item view
    /// </summary>
    public class NewsItemView : MonoBehaviour
    {
        #region ItemClicked

        private Action<NewsItemView> _itemClicked;
        /// <summary>
        /// New item background clicked event
        /// </summary>
        public event Action<NewsItemView> ItemClicked
        {
            add { _itemClicked += value; }
            remove { _itemClicked -= value; }
        }

        #endregion

        #region Required fields
        [SerializeField]
        private UILabel _textLabel;

        [SerializeField]
        private UISprite _backgroundSprite;

        [SerializeField]
        private UIScrollView _scrollView;

        #endregion

        #region Properties

        private CalveVel.Model.News.News _news;
        public CalveVel.Model.News.News News
        {
            get { return _news; }
            // Assigning null keeps the previous text on the label; only a non-null value updates
            // it.
            set
            {
                _news = value; 
                if (_news != null)
                {
                    _textLabel.text = _news.Text;
                    // Resizes the BoxCollider to fit the new text, so the whole label area stays
                    // clickable.
                    NGUITools.UpdateWidgetCollider(_textLabel.GetComponent<BoxCollider>(), true);
                }
            }
        }
        #endregion

        #region Monobehaviour

        private void Awake()
        {
            // Both targets share one handler, so a click on either raises the same event.
            UIEventListener.Get(_backgroundSprite.cachedGameObject).onClick += ItemOnClick;
            UIEventListener.Get(_textLabel.cachedGameObject).onClick += ItemOnClick;
        }

        #endregion

        #region Methods

        private void ItemOnClick(GameObject go)
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton, 1f, 1f, -1);
            if (_itemClicked != null) _itemClicked(this);
        }


        public void UpdateView()
        {
            // The scroll view is optional; items without one skip the reset.
            if (_scrollView != null)
                _scrollView.ResetPosition();
        }

        private IEnumerator UpdatingView()
        {
            //صبر کردن تا پایان فریم فعلی
            yield return new WaitForEndOfFrame();

            if (_scrollView != null)
                _scrollView.ResetPosition();
        }

        private void OnEnable()
        {
            // Each activation resets the scroll position, for example when NewsPage shows the big
            // view again.
            UpdateView();
        }
        #endregion
    }
}
