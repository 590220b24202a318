/*
 * Builds the collections window. On init it instantiates one CollectionView per controller
 * collection under the grid, in controller order, and each time the window is about to show it
 * refreshes the description and every child view. The description fills the localized text with
 * found and total item counts summed over all collections. When a child reports a received reward,
 * the handler informs the reward controller, then refreshes that child and the description.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Collections.Logic;
using UnityEngine;
using Assets.Scripts.View.Window;
using I2.Loc;

namespace BubbleBirds5.Collections.View
{
    public class CollectionsView : BaseWindow<CollectionsView.ShowParams>
    {
        #region Fields

        [SerializeField] private UIButton _closeButton;
        [SerializeField] private UILabel _descriptionLabel;
        [SerializeField] private UIGrid _collectionsGrid;
        [SerializeField] private CollectionView _collectionRes;

        private ICollectionsController _controller;
        private readonly List<CollectionView> _collections = new List<CollectionView>();

        #endregion Fields

        #region MonoBehaviours

        public sealed class ShowParams : DefaultWindowParam { }

        public override void OnInit()
        {
            _controller = CollectionsController.Instance;

            _closeButton.onClick.Clear();
            // Clearing first keeps a repeated OnInit from stacking close handlers.
            _closeButton.onClick.Add(new EventDelegate(WindowController.Instance.Hide));

            CreateCollections();
            UpdateState();

            base.OnInit();
        }

        protected override void OnPreShowWindow(ShowParams data)
        {
            UpdateState();
            base.OnPreShowWindow(data);
        }

        #endregion MonoBehaviours

        #region PrivateMethods

        private void CreateCollections()
        {
            // Children are created once from the count at this moment; collections loaded later
            // get no view.
            int totalCount = _controller.Collections.Count;
            for (int i = 0; i < totalCount; i++)
            {
                var collection = _controller.Collections[i];
                var collView = Instantiate(_collectionRes, _collectionsGrid.transform);
                // The second argument is true only for the last collection.
                collView.Initialize(collection, i == totalCount - 1);
                // collection and collView are declared inside the loop, so each handler captures
                // its own pair.
                collView.OnReceiveReward += () =>
                {
                    _controller.RewardController.OnRewardApplied(collection);
                    collView.UpdateState();
                    UpdateDescription();
                };

                _collections.Add(collView);
            }
        }

        private void UpdateState()
        {
            UpdateDescription();

            foreach (var collection in _collections)
            {
                collection.UpdateState();
            }
        }

        private void UpdateDescription()
        {
            // Example: collections with 5 of 10 and 7 of 30 items found give the values 12 and 40.
            _descriptionLabel.text = string.Format(ScriptLocalization.Get("Collections/CollectionsDescription"),
                _controller.Collections.Sum(c => c.FoundItems), _controller.Collections.Sum(c => c.TotalItems));
        }

        #endregion PrivateMethods
    }
}
