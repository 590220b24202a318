/*
 * Keeps a player's map progress as a list sorted by level number, plus a mirror list under key 0
 * of _planetItems. Entries come from Create, Parse or AddMapElement, which skips any equal entry
 * (same state and ID) and resorts after each add. LastOpenedElementProgress and ClearComponent add
 * to the mirror list only, so _items and the mirror can differ. SetLastMapElement rebuilds both so
 * that every level below a given one is finished and that one is freshly opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Assets.Scripts.CardsScreen.DataBase;
using BubbleBirds5.Model.Profile;

namespace BubbleBirds5.Model.Map
{
    public class MapProgress
    {
        private List<IMapElementProgress> _items;
        private Dictionary<int, List<IMapElementProgress>> _planetItems;
        /// <summary>
        /// Set by Create and by the property; Parse leaves it false.
        /// </summary>
        private bool _isMetaComponent;

        private MapProgress(bool isMeta)
        {
            _items = new List<IMapElementProgress>();
            InitializePlanetItems(isMeta);
        }

        public bool IsMetaComponent
        {
            get
            {
                return _isMetaComponent;
            }
            set
            {
                _isMetaComponent = value;
            }
        }

        private int CurPlanetId
        {
            get
            {
                return BubbleBirds5.Model.Profile.Profile.CurrentPlanetId;
            }
        }

        public static MapProgress Empty(bool isMeta)
        {
            return new MapProgress(isMeta);
        }

        public static MapProgress Create(IEnumerable<IMapElementProgress> items, bool isMeta)
        {
            MapProgress newProgress = MapProgress.Empty(isMeta);
            newProgress.IsMetaComponent = isMeta;
            foreach (var item in items)
            {
                newProgress.AddMapElement(item);
            }

            return newProgress;
        }

        public static MapProgress Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        /// <summary>
        /// Each element of "Items" must carry a "Type" key, since MapElementProgress.Parse picks
        /// the subclass from it.
        /// </summary>
        public static MapProgress Parse(JSONObject jsonObject)
        {
            MapProgress mapElements = new MapProgress(false);

            JSONArray items = jsonObject.GetArray("Items");
            int length = items.Length;
            for (int i = 0; i < length; i++)
            {
                mapElements.AddMapElement(MapElementProgress.Parse(items[i].Obj));
            }

            return mapElements;
        }

        /// <summary>
        /// Sorts after every insert, so the list stays in level order between calls; a batch of n
        /// adds sorts n times.
        /// </summary>
        public void AddMapElement(IMapElementProgress element)
        {
            if (!_items.Contains(element))
            {
                _items.Add(element);

                Sort();

                AddPlanetItem(element);
            }
        }

        public IMapElementProgress GetProgress(string mapElementId)
        {
            return _items.Find(x => x != null && x.MapElementID == mapElementId);
        }

        public void Sort()
        {
            _items.Sort(Comparison);
        }

        /// <summary>
        /// Null entries count as level 0, so they sort first.
        /// </summary>
        private int Comparison(IMapElementProgress element1, IMapElementProgress element2)
        {
            int l1 = element1 == null ? 0 : element1.GetLevelNumber();
            int l2 = element2 == null ? 0 : element2.GetLevelNumber();

            return l1.CompareTo(l2);
        }

        /// <summary>
        /// Highest level number after sorting; throws ArgumentOutOfRangeException when empty.
        /// </summary>
        public IMapElementProgress Last
        {
            get
            {
                return _items[_items.Count - 1];
            }
        }

        /// <summary>
        /// When the last entry is Finished and below the last location's LevelIndexEnd, this
        /// returns a new Opened entry for the next level, so finished "Level 7" gives a fresh
        /// "Level 8". That entry goes to the mirror list only. Because equality is state and ID,
        /// repeated calls do not add it twice. An empty list throws as Last does.
        /// </summary>
        public IMapElementProgress LastOpenedElementProgress
        {
            get
            {
                IMapElementProgress lastElementProgress = _items[_items.Count - 1];
                if (lastElementProgress.State == MapElementProgressState.Finished)
                {
                    if (lastElementProgress.GetLevelNumber() < LocationDataBase.Instance.LastLocations().LevelIndexEnd)
                    {
                        var element = new LevelElementProgress(string.Format("Level {0}", (lastElementProgress.GetLevelNumber() + 1)), 0, 0, 0)
                        {
                            State = MapElementProgressState.Opened
                        };

                        AddPlanetItem(element);
                        return element;
                    }
                }

                return lastElementProgress;
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject();
            JSONArray items = new JSONArray();

            int length = _items.Count;
            for (int i = 0; i < length; i++)
            {
                items.Add(_items[i].ToJSON());
            }
            obj.Add("Items", items);

            return obj;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        /// <summary>
        /// Afterwards _items is empty while the mirror list holds a single "Level 1" entry.
        /// </summary>
        public void ClearComponent()
        {
            _items.Clear();
            InitializePlanetItems(true);
            AddPlanetItem(new LevelElementProgress("Level 1", 0, 0, 0));

        }

        /// <summary>
        /// Example with items 1, 2 and 6 and levelNumOpen 5: 1 and 2 become Finished and keep their
        /// stats, and 6 is dropped. Levels 3 and 4 are added with one star, point and attempt each,
        /// and a zeroed, Opened "Level 5" is added. Kept items are changed in place, so other
        /// holders of those objects see the new state.
        /// </summary>
        public void SetLastMapElement(int levelNumOpen)
        {
            List<IMapElementProgress> newItems = new List<IMapElementProgress>();
            foreach (var item in _items)
            {
                if (item.GetLevelNumber() < levelNumOpen)
                {
                    SetActiveStateElement(item, true);
                    newItems.Add(item);
                }
                else if (item.GetLevelNumber() == levelNumOpen)
                {
                    SetActiveStateElement(item, false);
                    newItems.Add(item);
                    break;
                }
            }

            // Fills gaps below the target; these new entries keep the constructor's State, since
            // it is not set here.
            for (int i = 1; i < levelNumOpen; i++)
            {
                var existElement = newItems.Find(x => x.GetLevelNumber() == i);
                if (existElement == null)
                {
                    newItems.Add(new LevelElementProgress("Level " + i.ToString(), 1, 1, 1));
                }
            }

            IMapElementProgress lastItem = newItems.Find(x => x.GetLevelNumber() == levelNumOpen);

            if (lastItem == null)
            {
                lastItem = new LevelElementProgress("Level " + levelNumOpen.ToString(), 0, 0, 0);
                newItems.Add(lastItem);
                SetActiveStateElement(lastItem, false);
            }

            // Sorting is needed because gap entries were appended after the kept ones.
            _items = newItems;
            Sort();

            InitializePlanetItems(true);

            foreach (var item in newItems)
            {
                AddPlanetItem(item);
            }
        }

        /// <summary>
        /// Completed keeps the stats and marks the entry Finished; otherwise the stats are zeroed
        /// and the entry is Opened. Entries that are not LevelElementProgress are left unchanged.
        /// </summary>
        private void SetActiveStateElement(IMapElementProgress element, bool completed)
        {
            if (element is LevelElementProgress)
            {
                LevelElementProgress stateElement = element as LevelElementProgress;
                stateElement.Attempts = completed ? stateElement.Attempts : 0;
                stateElement.Points = completed ? stateElement.Points : 0;
                stateElement.Stars = completed ? stateElement.Stars : 0;
                stateElement.State = completed ? MapElementProgressState.Finished : MapElementProgressState.Opened;
            }
        }

        /// <summary>
        /// Always creates a single list under key 0, whatever isMeta is.
        /// </summary>
        private void InitializePlanetItems(bool isMeta)
        {

            _planetItems = new Dictionary<int, List<IMapElementProgress>>()
            {
                {0, new List<IMapElementProgress>() },
            };
        }

        /// <summary>
        /// An equality-based Contains check, then a resort, keeps the mirror list unique and
        /// ordered by level number.
        /// </summary>
        private void AddPlanetItem(IMapElementProgress mapProgress)
        {
            int planetId = 0;
            if (!_planetItems[planetId].Contains(mapProgress))
            {
                _planetItems[planetId].Add(mapProgress);
                _planetItems[planetId].Sort(Comparison);
            }
        }
    }
}
