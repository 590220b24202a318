/*
 * Links collections to the player profile. Item counts are read from and written to the profile
 * component, and the profile's update event is raised again as ItemsUpdated. AddItem stores
 * received items and sends one analytics event per copy, plus another when the number of complete
 * sets rises. OnRewardApplied passes a collection's rewards to the global reward applier and then
 * takes one of each item back from the profile, with analytics for each step.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using global::Controller;

namespace BubbleBirds5.Collections.Logic
{
    public class CollectionRewardController : ICollectionRewardController
    {
        private readonly CollectionsComponent _profile;
        private readonly Func<CollectionItemType, ICollection> _getCollection;
        
        public CollectionRewardController( CollectionsComponent profile, Func<CollectionItemType, ICollection> getCollection )
        {
            _profile = profile;
            _getCollection = getCollection;

            // The subscription is made once here and is not removed anywhere in this class.
            _profile.ItemsUpdated += OnProfileItemsUpdated;
        }
        
        public event Action ItemsUpdated;
        
        public void AddItem( CollectionItemType itemType, int number, string source, string method )
        {
            if ( _getCollection == null )
            {
                return;
            }

            // The lookup has to return a collection for itemType, because coll is used right
            // after.
            var coll = _getCollection( itemType );
            // Read before AddItems so the comparison afterwards can detect a newly completed set.
            // With apple at 1 and banana at 0, the value is 0; adding 1 banana raises it to 1 and
            // completion analytics fire. With apple at 3, adding 3 bananas raises it from 0 to 3,
            // but only one completion event is sent.
            var prevFullSetCount = coll.FullSetCount;
            _profile.AddItems( itemType, number );

            // Sends one received-item event per copy, all with the same values.
            for ( int i = 0; i < number; i++ )
            {
                SendAnalyticsByReceiveItem( itemType, coll.Id, source, method );
            }
            
            var isCompleted = coll.FullSetCount > prevFullSetCount;
            if ( isCompleted )
            {
                SendAnalyticsByComplete( coll );
            }
        }
        
        public void OnRewardApplied( ICollection collection )
        {
            var rewardController = PermanentSingleton<RewardApplyController>.Instance;
            var rewards = collection.Rewards;
            var infoApplyReward = new InfoApplyReward
            {
                orderShow = -1,
                place = "CollectionView"
            };

            rewardController.ApplyRewards( rewards, infoApplyReward );
            SendAnalyticsByReward( collection );

            // Spends one of each item, i.e. one complete set, after the rewards are applied. No
            // counts are checked here before removing.
            foreach ( var item in collection.Items )
            {
                _profile.RemoveItems( item.Id, 1 );
                SendAnalyticsBySpendItem( item.Id, collection.Id );
            }
        }
        
        public int GetItemsCount( CollectionItemType itemType )
        {
            return _profile.GetItemsCount( itemType );
        }

        private void OnProfileItemsUpdated()
        {
            ItemsUpdated?.Invoke();
        }

        /// <summary>
        /// techParams is each reward's analytic info followed by a space, so two rewards give "a b
        /// " with a trailing space.
        /// </summary>
        private void SendAnalyticsByComplete( ICollection collection )
        {
            // The level number is taken from the last location level progress of the current
            // profile.
            var levelNumber = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            var techParams = string.Empty;

            foreach ( var reward in collection.Rewards )
            {
                techParams = $"{techParams}{reward.AnalyticInfoReward} ";
            }

            PermanentSingleton<AnalyticsController>.Instance.CollectionCompleted( levelNumber, collection.Id.ToString(), techParams );
        }

        private void SendAnalyticsByReward( ICollection collection )
        {
            var levelNumber = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress()
                .LevelNumber;
            var techParams = string.Empty;
            
            foreach ( var reward in collection.Rewards )
            {
                techParams = $"{techParams}{reward.AnalyticInfoReward} ";
            }
            PermanentSingleton<AnalyticsController>.Instance.CollectionRewarded( levelNumber, collection.Id.ToString(), techParams );
        }

        private void SendAnalyticsByReceiveItem( CollectionItemType itemType, CollectionsType collectionType, string source, string method )
        {
            var levelNumber = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            PermanentSingleton<AnalyticsController>.Instance.CollectionItemReceived( levelNumber, source, method, itemType.ToString(), collectionType.ToString() );
        }
        
        private void SendAnalyticsBySpendItem( CollectionItemType itemType, CollectionsType collectionType )
        {
            var levelNumber = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            PermanentSingleton<AnalyticsController>.Instance.CollectionItemSpent( levelNumber, itemType.ToString(), collectionType.ToString() );
        }
    }
}
