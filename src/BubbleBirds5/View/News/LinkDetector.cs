/*
 * Opens the link of the news item in the same view when its text label is clicked, and does
 * nothing when that link is null or empty. NewsItemView listens on the same label, so one click
 * both raises its ItemClicked and opens the link.
 */
using UnityEngine;

namespace BubbleBirds5.View.News
{
    public class LinkDetector : MonoBehaviour
    {
        #region Required Variables
        [SerializeField]
        private UILabel _textLabel;

        [SerializeField]
        private NewsItemView _newsItem;
        #endregion
        #region Monobehaviour

        private void Awake()
        {
            UIEventListener.Get(_textLabel.cachedGameObject).onClick += ItemOnClick;
        }

        #endregion

        #region Methods

        private void ItemOnClick(GameObject go)
        {
            if (!string.IsNullOrEmpty(_newsItem.News.Link))
            {
                Application.OpenURL(_newsItem.News.Link);
            }
        }

        #endregion
    }
}
