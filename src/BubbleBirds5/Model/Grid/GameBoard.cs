using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Validators;

namespace BubbleBirds5.Model.Grid
{
    /// <summary>
    /// The board of a level model: the list of its elements in file order, read from and written
    /// to {"Elements": [...]}. A slot may be emptied (null) by UpdateElement, so indexes stay
    /// stable.
    /// </summary>
    public class GameBoard
    {
        private const string ElementsKey = "Elements";

        private static Dictionary<string, Type> _elementTypes;

        private readonly List<IGameBoardElement> _elements = new List<IGameBoardElement>();

        public static GameBoard Empty
        {
            get { return new GameBoard(); }
        }

        /// <summary>
        /// All slots in board order, or only the filled ones when skipEmpty is set.
        /// </summary>
        public IEnumerable<IGameBoardElement> GetElements(bool skipEmpty = false)
        {
            if (skipEmpty)
            {
                return _elements.Where(x => x != null).ToList();
            }
            return _elements.ToList();
        }

        /// <summary>
        /// Puts element into the slot at index after the board's rules accept it.
        /// </summary>
        public void UpdateElement(int index, IGameBoardElement element)
        {
            if (element != null)
            {
                new GameBoardValidator(this).ValidateAddElement(_elements[index], element);
            }
            _elements[index] = element;
        }

        public bool Validate(bool isRotate, BirdNest birdNest)
        {
            if (isRotate && birdNest == null)
            {
                throw new ValidateException("Rotate level needs a birdnest");
            }
            return new GameBoardValidator(this).Validate();
        }

        public static GameBoard Parse(JSONObject obj)
        {
            GameBoard board = new GameBoard();
            foreach (JSONValue value in obj.GetArray(ElementsKey))
            {
                board._elements.Add(CreateElement(value.Obj));
            }
            return board;
        }

        public JSONObject ToJSON()
        {
            JSONArray elements = new JSONArray();
            foreach (IGameBoardElement element in _elements.Where(x => x != null))
            {
                elements.Add(element.ToJSON());
            }

            JSONObject obj = new JSONObject();
            obj.Add(ElementsKey, elements);
            return obj;
        }

        /// <summary>
        /// The "Element" key names the model class (ColorBird, BirdCage, Animal, Boss ...).
        /// </summary>
        private static IGameBoardElement CreateElement(JSONObject obj)
        {
            if (_elementTypes == null)
            {
                _elementTypes = typeof(GameBoardElementBase).Assembly.GetTypes()
                    .Where(x => !x.IsAbstract && typeof(GameBoardElementBase).IsAssignableFrom(x))
                    .ToDictionary(x => x.Name);
            }

            string name = obj.GetString(GameBoardElementBase.ElementKey);
            Type type;
            if (!_elementTypes.TryGetValue(name, out type))
            {
                throw new ArgumentException("Unknown board element " + name);
            }

            IGameBoardElement element = (IGameBoardElement) Activator.CreateInstance(type);
            element.Init(obj);
            return element;
        }
    }
}
