/*
 * Popup that pages through a NewsContainer. ApplyNews prunes the container against the current
 * time, sets the navigation page count and then sets Current to 0. The navigation control's
 * ChangeCurrent event then asks the container for that page's slice, sized by the page's tile
 * count, and hands it to NewsPage.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;
using CalveVel.Model.News;

namespace BubbleBirds5.View.News
{
    /// <summary>
    /// Popup to display the news pages
    /// </summary>
    public class NewsView : PopupAnimated
    {
        #region Required variables

        [SerializeField]
        private NewsPage _newsPage;

        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private NewsNavigationControl _navigationControl;

        #endregion

        private NewsContainer _news;

        #region Monobehaviour

        private void Awake()
        {
            // Subscribed once here and removed in Clear, which OnDestroy calls.
            _navigationControl.ChangeCurrent += NavigationControlOnChangeCurrent;
            _closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
        }

        private void CloseButtonOnClick()
        {
            Hide();
        }

        #endregion

        #region Methods

        private void NavigationControlOnChangeCurrent(int i)
        {
            if (_news != null)
            {
                // Page i starts at i times the tile count; for example, with 4 tiles, page 2
                // requests up to 4 items starting at index 8.
                AddNews(_news.GetNews(i * _newsPage.NewsCount, _newsPage.NewsCount), true);
            }
        }

        public void ApplyNews(NewsContainer news)
        {
            _news = news;

            if (news != null)
            {
                _news.CleanNewsContainer(System.DateTime.Now);
                // Ceiling division: 9 news over 4 tiles gives 2, which is raised to 3 because 2×4
                // < 9. Zero news gives 0, which Maximum clamps to 1.
                int count = news.NewsCount / _newsPage.NewsCount;
                if (count * _newsPage.NewsCount < news.NewsCount)
                {
                    count++;
                }
                _navigationControl.Maximum = count;
                // Set after Maximum so the label window uses the new page count; through the event
                // it also loads page 0.
                _navigationControl.Current = 0;
            } 
            else  {
                // With no container the event still fires, but nothing loads because _news is
                // null.
                _navigationControl.Maximum = 1;
                _navigationControl.Current = 0;
            }
        }

        public override void Show()
        {
            base.Show();
        }

        public override void BeforeShow()
        {
            // Activated before the show animation and deactivated again in AfterHide.
            NGUITools.SetActive(gameObject, true);
        }

        public void AddNews(CalveVel.Model.News.News[] news, bool updateView = false)
        {
            _newsPage.SetNews(news);
            if (updateView)
            {
                UpdateView();
            }
        }

        private void UpdateView()
        {

        }
        public override void Hide()
        {
            base.Hide();
        }

        public override void AfterHide()
        {
            base.AfterHide();
            NGUITools.SetActive(gameObject, false);
        }

        public void Clear()
        {
            _navigationControl.ChangeCurrent -= NavigationControlOnChangeCurrent;
        }

        private void OnDestroy()
        {
            Clear();
        }
        #endregion

    }
}
