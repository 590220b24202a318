/*
 * One page of news tiles plus an enlarged copy. SetNews fills the tiles in order and hides the
 * rest. Clicking a tile shows the shadow sprite and grows the big view from zero scale while
 * moving it from the tile's position to its own, both over half a second. _tweenLock blocks new
 * clicks while it is set. The big view and the shadow get their closing click handlers only when
 * the move finishes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.News;
using BubbleBirds5.Controller;

namespace BubbleBirds5.View.News
{
    /// <summary>
    /// A page of news items; a clicked item is shown enlarged
    /// </summary>
    public class NewsPage : MonoBehaviour
    {
        #region Required variables

        [SerializeField]
        private UISprite _shadowSprite;

        [SerializeField]
        private NewsItemView _bigNewsItemView;

        [SerializeField]
        private List<NewsItemView> _items;

        #endregion

        /// <summary>
        /// Set when a tile opens and cleared by the OnComplete of either tween; while it is set,
        /// tile clicks and close clicks are ignored.
        /// </summary>
        private bool _tweenLock;
        #region Monobehaviour

        private void Awake()
        {
            // Tiles start hidden until SetNews activates them.
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].ItemClicked += OnItemClicked;
                NGUITools.SetActive(_items[i].gameObject, false);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// The number of tile slots, which NewsView uses as the page size; it is not the number of
        /// tiles filled.
        /// </summary>
        public int NewsCount
        {
            get { return _items.Count; }
        }


        public int SetNews(CalveVel.Model.News.News[] news)
        {
            // Fills min(news.Length, tile count) tiles and returns that number. For example, with
            // 4 tiles, 7 news fill 4, and 2 news fill 2 and hide the other 2.
            int count = news.Length >= _items.Count ? _items.Count : news.Length;
            for (int i = 0; i < count; i++)
            {
                NGUITools.SetActive(_items[i].gameObject, true);
                _items[i].News = news[i];
            }

            if (count < _items.Count)
            {
                //Disable unused items
                for (int i = count; i < _items.Count; i++)
                {
                    NGUITools.SetActive(_items[i].gameObject, false);

                }
            }

            return count;
        }

        private void OnItemClicked(NewsItemView newsItemView)
        {
            if (_tweenLock) return;
            _tweenLock = true;
            NGUITools.SetActive(_shadowSprite.cachedGameObject, true);
            _bigNewsItemView.News = newsItemView.News;
            // At the end of the frame the coroutine reads the big view's resting position, snaps
            // it to the tile's position and tweens it back to where it was.
            StartCoroutine(Waiting(newsItemView.transform.position));
            NGUITools.SetActive(_bigNewsItemView.gameObject, true);
            _bigNewsItemView.UpdateView();
            Transform tr = _bigNewsItemView.transform;
            // Captures the resting scale before zeroing it, then tweens back to it; the lock keeps
            // a second opening from capturing a half-grown scale.
            Vector3 scale = _bigNewsItemView.transform.localScale;
            tr.localScale = Vector3.zero;
            tr.DOScale(scale, .5f).SetEase(Ease.InOutCirc).OnComplete(HideBigFinished).SetDelay(Time.deltaTime);
        }

        private IEnumerator Waiting(Vector3 start)
        {
            yield return new WaitForEndOfFrame();
            Transform tr = _bigNewsItemView.transform;
            Vector3 curPosition = tr.position;
            tr.position = start;
            tr.DOMove(curPosition, .5f).SetEase(Ease.InOutCirc).OnComplete(ShowBigFinished).SetDelay(Time.deltaTime);
        }

        private void ShowBigFinished()
        {
            _tweenLock = false;
            // The close handler is added here and removed again on closing, so each opening adds
            // it once.
            _bigNewsItemView.ItemClicked += BigNewsItemViewOnItemClicked;
            // Assignment replaces any earlier shadow handler instead of stacking it.
            UIEventListener.Get(_shadowSprite.cachedGameObject).onClick = ShadowOnClick;
            _bigNewsItemView.UpdateView();
        }

        private void HideBigFinished()
        {
            _tweenLock = false;
        }

        private void ShadowOnClick(GameObject go)
        {
            // The close path doesn't use its argument, so null is passed.
            BigNewsItemViewOnItemClicked(null);
        }

        private void BigNewsItemViewOnItemClicked(NewsItemView newsItemView)
        {
            if (_tweenLock) return;
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton, 1f, 1f, -1);
            // Closing hides the shadow and the big view at once, without animation.
            _bigNewsItemView.ItemClicked -= BigNewsItemViewOnItemClicked;
            NGUITools.SetActive(_shadowSprite.cachedGameObject, false);
            NGUITools.SetActive(_bigNewsItemView.gameObject, false);
        }

        private void Clear()
        {
            // Runs from OnDestroy: unsubscribes and destroys every tile.
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].ItemClicked -= OnItemClicked;
                Destroy(_items[i].gameObject);
            }
        }

        private void OnDestroy()
        {
            Clear();
        }
        #endregion

    }
}
