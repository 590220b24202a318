/*
 * Drives the button that opens the collections window. It shows the sum of FullSetCount over all
 * collections on a label and sets the animator's IsPlay flag when that sum is above zero. The
 * controller is read once in Awake and the state refreshed there, then refreshed again each time
 * the reward controller raises ItemsUpdated while the button is enabled.
 */
using System.Linq;
using BubbleBirds5.Collections.Logic;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Collections.View
{
    public class CollectionButton : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Animator _animator;
        [SerializeField] private UIButton _button;
        [SerializeField] private UILabel _countLabel;

        /// <summary>
        /// Hashed once per instance so SetBool avoids a string lookup.
        /// </summary>
        private readonly int _isPlayParam = Animator.StringToHash("IsPlay");

        private ICollectionsController _controller;

        #endregion Fields

        #region MonoBehaviours

        private void Awake()
        {
            _controller = CollectionsController.Instance;
            _button.onClick.Add(new EventDelegate(OnClick));

            UpdateState();
        }

        private void OnEnable()
        {
            // Needs CollectionsController.Initialize to have created the reward controller before
            // this object is enabled. Updates raised while the button is disabled are missed, and
            // OnEnable does not refresh.
            _controller.RewardController.ItemsUpdated += OnItemsUpdated;
        }

        private void OnDisable()
        {
            _controller.RewardController.ItemsUpdated -= OnItemsUpdated;
        }

        #endregion MonoBehaviours

        #region PrivateMethods

        private void OnClick()
        {
            Singleton<WindowController>.Instance.Show<CollectionsView>(
                new CollectionsView.ShowParams { showOrder = 5 });
        }

        private void OnItemsUpdated()
        {
            UpdateState();
        }

        private void UpdateState()
        {
            if (_controller == null || _controller.Collections == null)
            {
                return;
            }

            var sum = _controller.Collections.Sum(c => c.FullSetCount);

            _countLabel.text = sum.ToString();
            _animator.SetBool(_isPlayParam, sum > 0);
        }

        #endregion PrivateMethods
    }
}
