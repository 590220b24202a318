/*
 * Loads the collection definitions at startup and answers lookups over them. Initialize stores a
 * completion callback, builds the reward controller over the profile's collection data, then
 * requests Collections.json. The HTTP callback parses the collections array and the probability
 * groups, builds the group manager and finishes through OnEndInit, which runs the callback and
 * hides the loading indicator. The collection list and the group manager are shared state that the
 * lookup methods read, so callers should use them only after the completion callback has run. The
 * callback also runs when the request fails or parsing throws.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using Melteria.Logger.Logic.LogProvider;
using BubbleBirds5.Logger;
using BubbleBirds5.Controller;
using CalveVel.Controller;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Helpers.FileSystem;

namespace BubbleBirds5.Collections.Logic
{
    /// <summary>
    /// A PermanentSingleton reached through CollectionsController.Instance by the collection views,
    /// so one loaded list serves them all.
    /// </summary>
    public class CollectionsController : PermanentSingleton<CollectionsController>, ICollectionsController
    {
        #region Fields

        private const string KEY_AVALIABLE_COLLECTIONS = "avaliableCollections";
        private const string KEY_PROBABILITY_GROUPS = "probabilityGroups";

        /// <summary>
        /// Returned by GetCollection when no id matches, so callers get an object instead of null;
        /// it is built with no reward controller.
        /// </summary>
        public static readonly ICollection EmptyCollection = new Collection(null);
        public static readonly ICollectionGroup EmptyGroup = new CollectionGroup(CollectionsGroup.none,
            CollectionsType.none);

        /// <summary>
        /// Filled by ParseCollection in JSON array order and cleared at the start of each parse;
        /// GetItemIndex numbers items in this order.
        /// </summary>
        private readonly List<ICollection> _collections = new List<ICollection>();

        private ICollectionGroupManager _collectionGroupManager;
        private ICollectionRewardController _rewardController;

        private CustomLogProvider _logger;
        private Action _onComplete;

        #endregion Fields

        #region Properties

        public List<ICollection> Collections
        {
            get { return _collections; }
        }

        public ICollectionRewardController RewardController
        {
            get { return _rewardController; }
        }

        #endregion Properties

        #region MonoBehaviours

        /// <summary>
        /// _logger must be set before Initialize, because LoadCollectionSettings and every later
        /// step log through it.
        /// </summary>
        public override void Init()
        {
            _logger = LoggerController.Instance.Logger;

            base.Init();
        }

        #endregion MonoBehaviours

        #region PublicMethods

        /// <summary>
        /// The reward controller is created before the load because ParseCollection hands it to
        /// each new collection. Its lookup lambda runs at call time and maps an item type to its
        /// collection type, then to the collection; until parsing fills the list it resolves to
        /// EmptyCollection.
        /// </summary>
        public void Initialize(Action onComplete)
        {
            _onComplete = onComplete;
            _rewardController = new CollectionRewardController(ProfileController.Instance.Current.Collections,
                itemType => GetCollection(GetCollectionType(itemType)));
            LoadCollectionSettings();
        }

        /// <summary>
        /// Counts all items of all collections as one sequence in list order. Example: collections
        /// of 3 and 4 items, target is the second item of the second collection; count runs 0, 1, 2
        /// through the first, then 3, 4, and 4 is returned.
        /// </summary>
        public int GetItemIndex(CollectionItemType type)
        {
            // Starting at -1 makes the first increment yield index 0.
            var count = -1;
            foreach (var collection in Collections)
            {
                foreach (var item in collection.Items)
                {
                    count++;
                    if (item.Id == type)
                    {
                        return count;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// A miss is logged as an error and replaced by EmptyCollection, so the result is never
        /// null.
        /// </summary>
        public ICollection GetCollection(CollectionsType type)
        {
            var collection = _collections.Find(x => x.Id == type);

            if (collection == null)
            {
                _logger.LogErrorFormat(this, "Error GetCollection {0}. Colletion no find", type);
                collection = EmptyCollection;
            }

            return collection;
        }

        /// <summary>
        /// Delegates to the group manager, which is assigned only when parsing ends; note that the
        /// manager takes the group first and the type second.
        /// </summary>
        public CollectionItemType GetRandomItemCollection(CollectionsType type, CollectionsGroup group)
        {
            var collType = type;

            var item = _collectionGroupManager.GetRandomItemCollection(group, collType);
            return item;
        }

        /// <summary>
        /// Linear search in list order; the first collection whose IsContain is true wins, and none
        /// is returned when no collection holds the item.
        /// </summary>
        public CollectionsType GetCollectionType(CollectionItemType type)
        {
            foreach (var collection in _collections)
            {
                if (collection.IsContain(type))
                {
                    return collection.Id;
                }
            }

            return CollectionsType.none;
        }

        /// <summary>
        /// Stops at the first collected collection; an empty list gives false.
        /// </summary>
        public bool ExistCollectedCollections()
        {
            foreach (var collection in _collections)
            {
                if (collection.IsCollected())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion PublicMethods

        #region PrivateMethods

        /// <summary>
        /// The loading indicator is keyed by the same two strings OnEndInit passes to Hide. The
        /// file request is asynchronous and answers in LoadResponseCallback.
        /// </summary>
        private void LoadCollectionSettings()
        {
            _logger.LogFormat(this, "LoadCollectionSettings");
            LoadingController.Instance.Show("CollectionsController", "Initialize", true);
            XSFHttpManager.Instance.GetFileAsString("Collections.json",
                LoadResponseCallback,
                null,
                FileRequestMode.Normal);
        }

        /// <summary>
        /// Three outcomes, each ending in OnEndInit: OK with valid JSON (through ParseCollection),
        /// OK with a parse error (here in the catch), or any non-OK state.
        /// </summary>
        private void LoadResponseCallback(HttpResult httpResult)
        {
            _logger.LogFormat(this, "LoadResponseCallback {0} , {1}", httpResult.ResponseState, httpResult.ResponseString);
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    var parsedJson = JSONObject.Parse(httpResult.ResponseString);
                    ParseCollection(parsedJson);
                }
                catch (Exception e)
                {
                    _logger.LogException(this, e.Message);
                    // A manager is created only if none exists yet, so one from an earlier load is
                    // kept; either way it wraps the same list, which ParseCollection may already
                    // have cleared or partly refilled.
                    if (_collectionGroupManager == null)
                    {
                        _collectionGroupManager = new CollectionGroupManager(_collections);
                    }
                    OnEndInit();
                }
            }
            else
            {
                OnEndInit();
            }
        }

        /// <summary>
        /// Clearing first makes a reload replace rather than append. A missing collections key
        /// leaves the list empty, and a missing groups key leaves the manager without groups.
        /// </summary>
        private void ParseCollection(JSONObject obj)
        {
            _logger.LogFormat(this, "ParseCollection start");
            _collections.Clear();
            if (obj.ContainsKey(KEY_AVALIABLE_COLLECTIONS))
            {
                var json = obj.GetArray(KEY_AVALIABLE_COLLECTIONS);
                foreach (var val in json)
                {
                    var c = new Collection(RewardController);
                    c.ParseCollectionItems(val.Obj);
                    _collections.Add(c);
                }
            }

            // Built over the finished list, and stored in the field only after its groups are
            // parsed.
            var manager = new CollectionGroupManager(_collections);

            if (obj.ContainsKey(KEY_PROBABILITY_GROUPS))
            {
                var groups = obj.GetArray(KEY_PROBABILITY_GROUPS);
                manager.ParseGroup(groups);
            }

            _collectionGroupManager = manager;

            _logger.LogFormat(this, "ParseCollection end");
            OnEndInit();
        }

        /// <summary>
        /// The callback runs before the loading indicator is hidden.
        /// </summary>
        private void OnEndInit()
        {
            if (_onComplete != null)
            {
                _onComplete.Invoke();
            }

            LoadingController.Instance.Hide("CollectionsController", "Initialize");
        }

        #endregion PrivateMethods
    }
}
