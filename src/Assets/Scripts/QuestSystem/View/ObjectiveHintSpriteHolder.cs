/*
 * Looks up the sprite name shown as an objective hint on level buttons for a bird color or one
 * element type. Init fills a shared dictionary keyed by object with the seven entries below. Each
 * GetSpriteName overload looks up its argument and returns null for a key that is not registered,
 * which includes every key before Init has run.
 */
using System.Collections.Generic;
using BubbleBirds5.Model.Game.Birds;

namespace Assets.Scripts.QuestSystem.View
{
    /// <summary>
    /// Статический класс-холдер для сопоставления типов объективов и наименования спрайтов для отображения на лвл-кнопках.
    /// </summary>
    public static class ObjectiveHintSpriteHolder
    {
        /// <summary>
        /// The sprite names that Init registers and that GetSpriteName returns.
        /// </summary>
        private const string BLUE_BIRD_SPRITE     = "blue_icon";
        private const string RED_BIRD_SPRITE      = "red_icon";
        private const string GREEN_BIRD_SPRITE    = "green_icon";
        private const string YELLOW_BIRD_SPRITE   = "yellow_icon";
        private const string PINK_BIRD_SPRITE     = "pink_icon";
        private const string ORANGE_BIRD_SPRITE   = "orange_icon";
        private const string ELECTRO_BIRD_SPRITE  = "electro_icon";

        /// <summary>
        /// Keyed by object, so Color values and the ElementType value share one table.
        /// </summary>
        private static readonly Dictionary<object, string> _objectiveSpriteDictionary = new Dictionary<object, string>();

        
        /// <summary>
        /// The register methods assign through the indexer rather than Add, so calling Init again
        /// overwrites the same seven entries instead of throwing on duplicate keys.
        /// </summary>
        public static void Init()
        {
            RegisterBlueBirdSprite();
            RegisterElectroBirdSprite();
            RegisterGreenBirdSprite();
            RegisterOrangeBirdSprite();
            RegisterPinkBirdSprite();
            RegisterRedBirdSprite();
            RegisterYellowBirdSprite();
        }

        /// <summary>
        /// For example, after Init, GetSpriteName(Color.Blue) returns "blue_icon"; before Init it
        /// returns null.
        /// </summary>
        public static string GetSpriteName(Color birdColor)
        {
            return !_objectiveSpriteDictionary.ContainsKey(birdColor) ? null : _objectiveSpriteDictionary[birdColor];
        }

        public static string GetSpriteName(BubbleBirds5.Game.ElementType elementType)
        {
            return !_objectiveSpriteDictionary.ContainsKey(elementType) ? null : _objectiveSpriteDictionary[elementType];
        }

        private static void RegisterBlueBirdSprite()
        {
            _objectiveSpriteDictionary[Color.Blue] = BLUE_BIRD_SPRITE;
        }

        private static void RegisterGreenBirdSprite()
        {
            _objectiveSpriteDictionary[Color.Green] = GREEN_BIRD_SPRITE;
        }

        private static void RegisterRedBirdSprite()
        {
            _objectiveSpriteDictionary[Color.Red] = RED_BIRD_SPRITE;
        }

        private static void RegisterPinkBirdSprite()
        {
            _objectiveSpriteDictionary[Color.Pink] = PINK_BIRD_SPRITE;
        }

        private static void RegisterOrangeBirdSprite()
        {
            _objectiveSpriteDictionary[Color.Orange] = ORANGE_BIRD_SPRITE;
        }

        private static void RegisterYellowBirdSprite()
        {
            _objectiveSpriteDictionary[Color.Yellow] = YELLOW_BIRD_SPRITE;
        }

        private static void RegisterElectroBirdSprite()
        {
            _objectiveSpriteDictionary[BubbleBirds5.Game.ElementType.BirdLightning] = ELECTRO_BIRD_SPRITE;
        }
    }
}
