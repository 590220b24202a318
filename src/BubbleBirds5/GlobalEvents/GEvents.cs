/*
 * Declares the global event payload classes, grouped as nested classes inside holder classes such
 * as GE_Game and GE_Shop. Each payload derives from GlobalEvent and carries the fields its
 * handlers read. Because EventsManager dispatches on the exact runtime type, each class is its own
 * channel. DestroyBirdCommonType, DestroyBirdColor and EndShoot reuse one static instance through
 * Create, so every Create overwrites the instance returned by the previous call.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Quest.Logic;
using BubbleBirds5.TemporaryItems.Logic;
using BubbleBirds5.View.Animation;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;

namespace BubbleBirds5.GlobalEvents
{
    /// <summary>
    /// Only a grouping class; events are referenced as GE_Game.EventName.
    /// </summary>
    public class GE_Game
    {
        //******************** GamePlay logic ********************/
        public sealed class ColoredBirdMatchAnimStart : GlobalEvent
        {
            public GameElementBase Bird;
        }

        public sealed class SightChangeVisiable : GlobalEvent
        {
            public bool isVisiable;
        }

        public sealed class ContinueAfterBuyBall : GlobalEvent { }

        public sealed class PlayCharacterAnimation : GlobalEvent
        {
            public BaseCharacterAnimation.StateCharacter state;
        }

        public sealed class StartRoundGame : GlobalEvent { }

        public sealed class EndRoundGame : GlobalEvent
        {
            public bool isWin;
            public LevelGoal type;
        }

        public sealed class ActiveBirdCommonType : GlobalEvent
        {
            public ElementType typeBird;
            /// <summary>
            /// Defaults to 1 when an object initializer leaves it unset.
            /// </summary>
            public int numberBird = 1;           
        }

        public sealed class DestroyBirdCommonType : GlobalEvent
        {
            public ElementType typeBird;
            public int numberBird = 1;

            /// <summary>
            /// A single shared instance per type. Report also writes the sender onto it, so a
            /// handler that keeps a reference will see later values change.
            /// </summary>
            private static DestroyBirdCommonType _cachEvent;

            /// <summary>
            /// Example: Create(t, 3) followed by Create(u) returns the same object, now holding
            /// typeBird u and numberBird 1, because the default argument resets the count.
            /// </summary>
            public static DestroyBirdCommonType Create(ElementType type, int number = 1)
            {
                if (_cachEvent == null)
                {
                    _cachEvent = new DestroyBirdCommonType();
                }
                _cachEvent.typeBird = type;
                _cachEvent.numberBird = number;
                return _cachEvent;
            }
        }

        public sealed class DestroyBirdColor : GlobalEvent
        {            public Color typeBird;
            public int numberBird = 1;

            private static DestroyBirdColor _cachEvent;

            /// <summary>
            /// Same shared-instance pattern as DestroyBirdCommonType. Each call resets both fields,
            /// with number defaulting to 1.
            /// </summary>
            public static DestroyBirdColor Create(Color type, int number = 1)
            {
                if (_cachEvent == null)
                {
                    _cachEvent = new DestroyBirdColor();
                }
                _cachEvent.typeBird = type;
                _cachEvent.numberBird = number;
                return _cachEvent;
            }
        }

        public sealed class EndShoot : GlobalEvent
        {
            public bool isMatchBird;
            private static EndShoot _cachEvent;

            /// <summary>
            /// Shared-instance pattern again. Only isMatchBird is reset on each call.
            /// </summary>
            public static EndShoot Create(bool isMatch)
            {
                if (_cachEvent == null)
                {
                    _cachEvent = new EndShoot();
                }
                _cachEvent.isMatchBird = isMatch;
                return _cachEvent;
            }
        }

        public sealed class LaunchBird : GlobalEvent
        {
            public BulletType type;
        }

        public sealed class BossColorChange:GlobalEvent
        {
            public Color CurrentBossColor;
        }

        public sealed class BossHitPointChange : GlobalEvent
        {
            public float CurrentBossHp;
        }

        public sealed class ExtraMoves : GlobalEvent
        {
            public bool isAds;
            public int number;
        }
    }

    public sealed class GE_Shop
    {
        public sealed class ChangeStateBannerAds : GlobalEvent
        {
            public bool needShowView;
        }

        public sealed class ChangeShopItemContainer : GlobalEvent
        {
            public ShopItemsContainer container;
        }

        public sealed class RealPurchaseItem : GlobalEvent
        {
            public IShopItem item;
        }

        public sealed class ChangeStatePayble : GlobalEvent
        {
            public bool isPayble;
        }
    }

    public sealed class GE_MetaGame
    {
        public sealed class ChangeStateActiveMetaGame:GlobalEvent
        {
            public bool active;
        }

        public sealed class ChangeStateQuest : GlobalEvent
        {
            public IQuest quest;
        }

        public sealed class ChangeProgressQuest : GlobalEvent
        {
            public IQuest quest;
        }
  
        public sealed class EndAllQuest : GlobalEvent
        { }
    }

    public class GE_Profile
    {
        public sealed class UpdateEnergy : GlobalEvent
        {
            public int energy;
        }

        public sealed class ApplyItem : GlobalEvent
        {
            public BaseReward item;
        }
    }

    public class GE_Offer
    {
        public sealed class OfferChangeState : GlobalEvent
        {
            public IOffer offer;
        }
    }

    public class GE_Debug
    {
        public sealed class ActiveFPS : GlobalEvent
        {
            public bool IsActive;
        }
    }
}

namespace GE_TemporaryItem
{
    /// <summary>
    /// Lives in the namespace GE_TemporaryItem rather than in a holder class, but it is still
    /// referenced as GE_TemporaryItem.ChangeStateActiveItem. Unlike the nested payloads, it is not
    /// sealed.
    /// </summary>
    public class ChangeStateActiveItem : BubbleBirds5.GlobalEvents.GlobalEvent
    {
        public ITemporaryItem item;
        public bool isActive;
    }
}
