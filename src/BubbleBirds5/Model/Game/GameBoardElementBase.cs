/*
 * Reads and writes the shared keys of a level element: ID, center cell and modifier list. It turns
 * each modifier entry into a typed component-parameter object keyed by component type. From Center
 * and Size it derives the cells the element covers and the ring of cells touching it, on a board
 * whose odd rows are shifted half a cell. Subclasses call base Init and base ToJSON first and then
 * add their own keys. Cloning copies the element to a new cell and gives it a separate modifier
 * table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Boomlagoon.JSON;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.ChainLink;
using Game.GameElements.GameComponent.ChainLock;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Sarcophagus;

namespace BubbleBirds5.Model.Game
{
    /// <summary>
    /// Base of the level model's board elements: an ID, a center cell, a footprint given by Size
    /// and the modifiers (cloud, chain, sarcophagus) read from the level file. In JSON an element
    /// is {"Element": class name, "ID", "Center": {"X", "Y"}, "Modificator": [...]} plus the
    /// keys its class adds.
    /// </summary>
    public abstract class GameBoardElementBase : IGameBoardElement
    {
        public const string ElementKey = "Element";

        /// <summary>
        /// This is the raw "Modificator" array as read. ToJSON writes this array back, not the
        /// Modifiers table.
        /// </summary>
        private JSONArray _modsJson;

        protected GameBoardElementBase()
        {
            // The table exists before Init, and Init clears and refills it.
            Modifiers = new Dictionary<GameComponentType, IComponentParams>();
        }

        public virtual event Action<IGameBoardElement, PropertyInfo, object> PropertyChanged;

        public Dictionary<GameComponentType, IComponentParams> Modifiers { get; private set; }

        public virtual ElementSize Size { get; protected set; }

        public string ID { get; protected set; }

        public GameBoardPoint Center { get; protected set; }

        public virtual void Init(JSONObject obj)
        {
            // With no ID key a new GUID is made, so loading the same file twice gives different
            // IDs.
            ID = obj.ContainsKey("ID") ? obj.GetString("ID") : Guid.NewGuid().ToString();
            Center = GameBoardPoint.Parse(obj.GetObject("Center"));

            // Clearing first makes a second Init replace the modifiers instead of merging with the
            // earlier ones.
            Modifiers.Clear();
            _modsJson = obj.ContainsKey(GameComponentConsts.ModKey) ? obj.GetArray(GameComponentConsts.ModKey) : null;
            if (_modsJson != null)
            {
                foreach (JSONValue mod in _modsJson)
                {
                    AddModifier(mod.Obj);
                }
            }
        }

        public virtual JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add(ElementKey, GetType().Name);
            json.Add("ID", ID ?? string.Empty);
            json.Add("Center", Center.ToJSON());
            if (_modsJson != null)
            {
                json.Add(GameComponentConsts.ModKey, _modsJson);
            }
            return json;
        }

        /// <summary>
        /// The cells the element covers: its center; for x3 also the two cells below it; for x7
        /// the six cells around it.
        /// </summary>
        public IEnumerable<GameBoardPoint> GetSelfCoordinates()
        {
            // Example: an x3 at (2,3) is on an even row, so around[4] and around[5] are (3,2) and
            // (3,3), the two cells of the row below. An x1 gives only (2,3).
            List<GameBoardPoint> result = new List<GameBoardPoint> { Center };
            GameBoardPoint[] around = GetPointNeighbours(Center);
            if (Size == ElementSize.x3)
            {
                result.Add(around[4]);
                result.Add(around[5]);
            }
            else if (Size == ElementSize.x7)
            {
                result.AddRange(around);
            }
            return result;
        }

        /// <summary>
        /// The cells that touch the element and are not part of it.
        /// </summary>
        public IEnumerable<GameBoardPoint> GetNeighborsCoordinates()
        {
            // Both lists are checked with a linear Contains for each candidate, which drops
            // duplicates. An x1 gets its six neighbours, and an x7 gets the ring of twelve cells
            // around its seven.
            List<GameBoardPoint> self = new List<GameBoardPoint>(GetSelfCoordinates());
            List<GameBoardPoint> result = new List<GameBoardPoint>();
            foreach (GameBoardPoint point in self)
            {
                foreach (GameBoardPoint neighbour in GetPointNeighbours(point))
                {
                    if (!self.Contains(neighbour) && !result.Contains(neighbour))
                    {
                        result.Add(neighbour);
                    }
                }
            }
            return result;
        }

        public virtual IGameBoardElement Clone()
        {
            return Clone(Center);
        }

        /// <summary>
        /// A copy of the element at the given cell, with its own table of modifiers.
        /// </summary>
        public virtual IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            // MemberwiseClone is shallow: the copy shares _modsJson and the parameter objects.
            // Only the dictionary is new, so adding or removing a modifier on the copy leaves the
            // source untouched.
            GameBoardElementBase copy = (GameBoardElementBase) MemberwiseClone();
            copy.Center = newCoordinates;
            copy.Modifiers = new Dictionary<GameComponentType, IComponentParams>(Modifiers);
            return copy;
        }

        public override bool Equals(object obj)
        {
            GameBoardElementBase other = obj as GameBoardElementBase;
            // ID, Size and modifiers are ignored, so two elements of the same class on the same
            // cell are equal. The static Equals also accepts two null centers.
            return other != null && other.GetType() == GetType() && Equals(Center, other.Center);
        }

        public override int GetHashCode()
        {
            // The hash uses the class name and center, as Equals does, and a null Center adds 0.
            int hashCode = GetType().Name.GetHashCode();
            hashCode = (hashCode * 397) ^ (Center != null ? Center.GetHashCode() : 0);
            return hashCode;
        }

        /// <summary>
        /// Rows are offset: an odd row sits half a cell to the right, so its diagonal neighbours
        /// are one column further on.
        /// </summary>
        private static GameBoardPoint[] GetPointNeighbours(GameBoardPoint point)
        {
            // Example: (3,5) is an odd row, so shift is 1. That gives (2,5), (2,6) above, (3,4),
            // (3,6) beside, and (4,5), (4,6) below; indexes 4 and 5 are always the row below.
            int shift = (point.X % 2 == 0) ? 0 : 1;
            return new[]
            {
                new GameBoardPoint(point.X - 1, point.Y - 1 + shift),
                new GameBoardPoint(point.X - 1, point.Y + shift),
                new GameBoardPoint(point.X, point.Y - 1),
                new GameBoardPoint(point.X, point.Y + 1),
                new GameBoardPoint(point.X + 1, point.Y - 1 + shift),
                new GameBoardPoint(point.X + 1, point.Y + shift),
            };
        }

        private void AddModifier(JSONObject mod)
        {
            // An entry without a type key adds nothing, and neither does an unknown type, through
            // the default branch.
            if (!mod.ContainsKey(GameComponentConsts.ModTypeKey))
            {
                return;
            }

            GameComponentType type;
            IComponentParams componentParams = null;
            switch (mod.GetString(GameComponentConsts.ModTypeKey))
            {
                case GameComponentConsts.ObsoleteCloudKey:
                // Both cloud keys map to Cloud, which has no parameter object, so its table value
                // stays null.
                case GameComponentConsts.CloudKey:
                    type = GameComponentType.Cloud;
                    break;
                case GameComponentConsts.ChainLinkKey:
                    type = GameComponentType.ChainLink;
                    componentParams = new ChainLinkParams();
                    break;
                case GameComponentConsts.ChainLockKey:
                    type = GameComponentType.ChainLock;
                    componentParams = new ChainLockParams();
                    break;
                case GameComponentConsts.SarcophagusKey:
                    type = GameComponentType.Sarcophagus;
                    componentParams = new SarcophagusParams();
                    break;
                default:
                    return;
            }

            if (componentParams != null)
            {
                // The params block is optional, and Init receives null when it is absent.
                componentParams.Init(mod.ContainsKey(GameComponentConsts.ModParamsKey) ? mod.GetObject(GameComponentConsts.ModParamsKey) : null);
            }
            // The indexer overwrites, so a later modifier of the same type replaces an earlier
            // one.
            Modifiers[type] = componentParams;
        }
    }
}
