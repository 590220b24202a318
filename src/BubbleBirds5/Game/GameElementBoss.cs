/*
 * Runs a boss that spans several board cells and tracks hit points, a current colour, and a
 * three-turn countdown to spawning minions. Init builds cumulative spawn-chance tables and
 * subscribes to game-manager events, while SetListeners adds the turn and spawn handlers only once
 * the level reports ready. When a chain of type 2 completes, birds of the boss colour in chains 5,
 * 4 and 3 deal damage, and the remaining HP fraction is reported through BossHitPointChange. Every
 * third level-proceed while the boss is active and alive reports a spawn, which plays the show
 * animation and then places minions on random visible free positions. A colour change is triggered
 * by an animator event and follows the colour of the last bullet shot.
 */
using System;
using System.Collections.Generic;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Logger;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class GameElementBoss : GameElementComplex
    {
        #region PROPERTIES
        /// <summary>
        /// Current HP, clamped at 0 by UpdateHealPoints, while _fullBossHp keeps the Init value as
        /// the denominator for the reported fraction and for boost percentages.
        /// </summary>
        private int _bossHp;
        private int _fullBossHp;

        [SerializeField]
        private tk2dSprite _bossOrb;

        [SerializeField]
        private tk2dSprite _bossBubbleBg;

        [SerializeField]
        private tk2dTextMesh _bossActionCounter;

        [SerializeField]
        private tk2dTextMesh[] _bossActionCounterOutline;

        [SerializeField]
        private Transform _pointBottomAnimDamage;

        public Transform PointBottomAnimDamage
        {
            get { return _pointBottomAnimDamage; }
        }

        /// <summary>
        /// Undefined after Init, and set only through SetBossColor.
        /// </summary>
        public Model.Game.Birds.Color Color { get; private set; }

        /// <summary>
        /// Counts level-proceed events from 0 to 2, and the label shows the turns left as 3 minus
        /// this value.
        /// </summary>
        private int _actionCounter;
        /// <summary>
        /// Null until the first CheckBossActive call, so that first call always reports the active
        /// state.
        /// </summary>
        private bool? _prevStateActive = null;
        private Action<GameElementBase> _updateAnimationComplete;
        /// <summary>
        /// Three tables, one per spawn slot, each mapping a minion type to the cumulative upper
        /// bound of its chance.
        /// </summary>
        private Dictionary<BossConsts.ElementType, float>[] _spawnBirds;
        /// <summary>
        /// Works as hysteresis: once on it stays on while simple birds number under 30, and while
        /// off it turns on only below 15.
        /// </summary>
        private bool _spawnAdditionalBirds;

        /// <summary>
        /// True while the boss centre lies below the top bound, and it gates the turn counter and
        /// the hit animation.
        /// </summary>
        private bool _isActive = true;
        #endregion
        #region MODEL_EVENTS
        /// <summary>
        /// Both event objects are created in Init, reused for every report, and nulled in
        /// OnDestroy.
        /// </summary>
        private GE_Game.BossColorChange _bossColorChange;
        private GE_Game.BossHitPointChange _bossHpChange;
        #endregion
        private CustomLogProvider _logger;

        /// <summary>
        /// Write-only setter that puts the same text on the main counter and on every outline copy
        /// so they stay in step.
        /// </summary>
        private string CountAction
        {
            set
            {
                _bossActionCounter.text = value;

                foreach (var item in _bossActionCounterOutline)
                {
                    item.text = value;
                }
            }
        }

        #region MONO
        /// <summary>
        /// Init and the other methods log through this logger, so Awake has to have run before Init
        /// is called.
        /// </summary>
        void Awake()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        /// <summary>
        /// spawnBirds must hold at least three entries, because the loop below reads indexes 0 to
        /// 2.
        /// </summary>
        public void Init(int bossHp, DataBossSpawn[] spawnBirds, int maxColors, GameBoardPoint elementCenter, IEnumerable<GameBoardPoint> elementCoordinates, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            _bossColorChange = new BubbleBirds5.GlobalEvents.GE_Game.BossColorChange();
            _bossHpChange = new BubbleBirds5.GlobalEvents.GE_Game.BossHitPointChange();

            Init(elementCenter, elementCoordinates, ElementType.BossX7, modifiers);

            CountAction = 3.ToString();
            _actionCounter = 0;

            _logger.LogFormat(this, "Init HealPoints = _fullBossHp = {0}", bossHp);

            _bossHp = bossHp;
            _fullBossHp = bossHp;
            // Adding 0 changes nothing but reports the starting fraction of 1 to listeners.
            UpdateHealPoints(0);

            _spawnBirds = new Dictionary<BossConsts.ElementType, float>[3];

            for (int i = 0; i < 3; ++i)
            {
                _spawnBirds[i] = new Dictionary<BossConsts.ElementType, float>();
                NormalizeSpawnChanses(_spawnBirds[i], spawnBirds[i]);
            }

            // Stays Undefined until LevelLoadedAction runs SetBossColors.
            Color = Model.Game.Birds.Color.Undefined;
            
            // Every subscription made here and in SetListeners is removed in OnDestroy.
            Singleton<GameEventManager>.Instance.LevelLoadedAction += SetBossColors;

            Singleton<GameEventManager>.Instance.LevelReadyAction += SetListeners;

            Singleton<GameEventManager>.Instance.GameBoardMoveComplete += CheckBossActive;
            Singleton<GameEventManager>.Instance.ChainBuildCompleteAction += CheckBossHit;
        }

        /// <summary>
        /// Turn counting and minion spawning start only after the level is ready, so events raised
        /// while the level loads are not counted.
        /// </summary>
        private void SetListeners()
        {
            Singleton<GameEventManager>.Instance.LevelProceedAction += UpdateActionsCounter;
            Singleton<GameEventManager>.Instance.BossSpawnAction += SpawnBossMinions;
        }

        /// <summary>
        /// On the death state, reports the boss death and hands drops to this element before the
        /// base class plays the animation.
        /// </summary>
        protected override void OnPlayAnim(int typeAnim, object data)
        {
            var anim = AnimatorBase.ConvertType<BossAnimator.StateBossAnim>(typeAnim);

            switch (anim)
            {
                case BossAnimator.StateBossAnim.death:
                    {
                        Singleton<GameEventManager>.Instance.ReportBossDeath();
                        Singleton<GameUtils>.Instance.SetDropParent(this);
                    }
                    break;
                default:
                    break;
            }

            base.OnPlayAnim(typeAnim, data);
        }

        /// <summary>
        /// The animator's updateColor event is the point at which the boss picks its next colour.
        /// </summary>
        protected override void OnCustomAnim(int typeAnim, object data)
        {
            var eData = AnimatorBase.ConvertType<BossAnimator.OutEventAnimBoss>(typeAnim);

            switch (eData)
            {
                case BossAnimator.OutEventAnimBoss.updateColor:
                    {
                        SetNextColorBoss();
                    }
                    break;
            }

            base.OnCustomAnim(typeAnim, data);
        }

        /// <summary>
        /// Takes its colour from the last shot bullet's type, so Blue maps to Blue and so on. It
        /// falls back to a random colour from GameUtils, given the current colour, when there is no
        /// bullet, the type is Undefined, or the type is not in the switch.
        /// </summary>
        void SetNextColorBoss()
        {
            //change color logic
            var tmpB = Singleton<BirdBulletController>.Instance.LastShootBullet;

            bool randomBird = false;
            // Only an initial value, because every path below either assigns a colour in the
            // switch or sets randomBird, which replaces it.
            Model.Game.Birds.Color pendingColor = Model.Game.Birds.Color.Blue;

            if (tmpB != null && tmpB.CurrentBulletType != BulletType.Undefined)
            {
                switch (tmpB.CurrentBulletType)
                {
                    case BulletType.Blue:
                        {
                            pendingColor = Model.Game.Birds.Color.Blue;
                        }
                        break;
                    case BulletType.Green:
                        {
                            pendingColor = Model.Game.Birds.Color.Green;
                        }
                        break;
                    case BulletType.Orange:
                        {
                            pendingColor = Model.Game.Birds.Color.Orange;
                        }
                        break;
                    case BulletType.Pink:
                        {
                            pendingColor = Model.Game.Birds.Color.Pink;
                        }
                        break;
                    case BulletType.Red:
                        {
                            pendingColor = Model.Game.Birds.Color.Red;
                        }
                        break;
                    case BulletType.Yellow:
                        {
                            pendingColor = Model.Game.Birds.Color.Yellow;
                        }
                        break;
                    default:
                        randomBird = true;
                        break;
                }
            }
            else
            {
                randomBird = true;
            }

            if (randomBird)
            {
                pendingColor = (Model.Game.Birds.Color)Singleton<GameUtils>.Instance.GetRandomColor((int)Color);
            }

            SetBossColor(pendingColor);
        }

        /// <summary>
        /// A negative addHp deals damage and the default -1 takes one point, with the result
        /// clamped at 0. For example, with full HP 50 and current 20, adding -25 gives -5, which is
        /// clamped to 0 and reported as the fraction 0.
        /// </summary>
        public void UpdateHealPoints(int addHp = -1)
        {
            _bossHp += addHp;
            if (_bossHp < 0)
            {
                _bossHp = 0;
            }
            
            _logger.LogFormat(this, "GameElementBoss", "Boss hp = {0} / {1} = {2}", _bossHp, _fullBossHp, _bossHp * 1f / _fullBossHp);

            _bossHpChange.CurrentBossHp = _bossHp * 1f / _fullBossHp;
            GEvents.Report(_bossHpChange);
        }

        /// <summary>
        /// Plays the hit animation and treats damage as a percentage of full HP, negated before
        /// DealBoostDamage applies it.
        /// </summary>
        public void PlayBoostAnimation(int damage)
        {
            StartAnim((int)BossAnimator.StateBossAnim.hit);
            DealBoostDamage(-1 * damage);
        }

        /// <summary>
        /// Unsubscribes only while the manager singleton still exists, because during teardown it
        /// may already be gone.
        /// </summary>
        public void OnDestroy()
        {
            if (Singleton<GameEventManager>.Exist)
            {
                Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateActionsCounter;
                Singleton<GameEventManager>.Instance.GameBoardMoveComplete -= CheckBossActive;
                Singleton<GameEventManager>.Instance.BossSpawnAction -= SpawnBossMinions;
                Singleton<GameEventManager>.Instance.LevelReadyAction -= SetListeners;
                Singleton<GameEventManager>.Instance.LevelLoadedAction -= SetBossColors;
                Singleton<GameEventManager>.Instance.ChainBuildCompleteAction -= CheckBossHit;
            }

            _bossColorChange = null;
            _bossHpChange = null;
        }
        #endregion

        #region PUBLIC_METHODS
        /// <summary>
        /// Returns the current HP, which is never below 0.
        /// </summary>
        public int GetHealPoints()
        {
            return _bossHp;
        }
        #endregion
        #region PRIVATE_METHODS
        /// <summary>
        /// Turns per-bird chances into cumulative thresholds. For example, Good 30, Bad 50 and
        /// "Zombie 3" 20 become 30, 80 and 100. A type string that is not listed keeps the default
        /// BirdRandom. Because Dictionary.Add throws on a duplicate key, each type can appear only
        /// once per table, and that includes two unlisted strings, which both map to BirdRandom.
        /// </summary>
        private void NormalizeSpawnChanses(Dictionary<BossConsts.ElementType, float> spawnBird, DataBossSpawn dataBossSpawn)
        {
            float nextCheckPoint = 0;
            foreach (DataBossSpawnBird b in dataBossSpawn.AllBirds)
            {
                BossConsts.ElementType type = BossConsts.ElementType.BirdRandom;
                switch (b.TypeBird)
                {
                    case "Random bird":
                        type = BossConsts.ElementType.BirdRandom;
                        break;
                    case "Good bird":
                        type = BossConsts.ElementType.BirdGood;
                        break;
                    case "Bad bird":
                        type = BossConsts.ElementType.BirdBad;
                        break;
                    case "Zombie 3":
                        type = BossConsts.ElementType.BirdZombie;
                        break;
                    case "Zombie 5":
                        type = BossConsts.ElementType.BirdZombie5;
                        break;
                    case "Zombie 7":
                        type = BossConsts.ElementType.BirdZombie7;
                        break;
                    case "Metal":
                        type = BossConsts.ElementType.BirdMetal;
                        break;
                    case "Ice":
                        type = BossConsts.ElementType.BirdIce;
                        break;
                    case "Electric":
                        type = BossConsts.ElementType.BirdLightning;
                        break;
                    case "Medic":
                        type = BossConsts.ElementType.BirdMedic;
                        break;
                    case "Tornado":
                        type = BossConsts.ElementType.BirdTornado;
                        break;
                }

                // Logs the range this entry covers before the running total moves past it.
                _logger.LogFormat(this, "<color=yellow>Add {0} type with chance {1} - {2}<color>", b.TypeBird, nextCheckPoint, nextCheckPoint + b.ChanceSpawn);
                nextCheckPoint += b.ChanceSpawn;
                spawnBird.Add(type, nextCheckPoint);
            }
        }

        /// <summary>
        /// Runs on level load: picks the first colour and resets the counter so the label shows 3.
        /// </summary>
        private void SetBossColors()
        {
            SetNextColorBoss();

            _actionCounter = 0;
            CountAction = (3 - _actionCounter).ToString();
        }

        /// <summary>
        /// Moves one unit of colour availability from the old colour to the new one, reports the
        /// change, then tints the orb and bubble background by indexing GameConsts arrays with the
        /// colour's numeric value.
        /// </summary>
        private void SetBossColor(Model.Game.Birds.Color birdColor)
        {
            _logger.LogFormat(this, "<color=yellow>{0} -> {1}</color>", Color, birdColor);
            Singleton<GameUtils>.Instance.SetAvailableColor(Color, -1);
            Singleton<GameUtils>.Instance.SetAvailableColor(birdColor, 1);
            Color = birdColor;

            _bossColorChange.CurrentBossColor = birdColor;
            GEvents.Report(_bossColorChange);

            _bossOrb.color = GameConsts.BossOrbColor[(int)birdColor];
            _bossBubbleBg.color = GameConsts.BossBGColor[(int)birdColor];
        }

        /// <summary>
        /// Reacts only to chain type 2. Each CountColoredBirds result is non-negative and is
        /// subtracted, so damage ends up at 0 or below. For example, 3 matching birds plus one
        /// non-coloured element in chain 5 and nothing in chains 4 and 3 gives -4. The hit
        /// animation plays only if the boss survives and is active.
        /// </summary>
        private void CheckBossHit(int chainType)
        {
            if (chainType != 2)
                return;

            int damage = 0;
            damage -= CountColoredBirds(Singleton<GameBoardManager>.Instance.GetChainController().ChainUtils.GetChain(5));
            damage -= CountColoredBirds(Singleton<GameBoardManager>.Instance.GetChainController().ChainUtils.GetChain(4));
            damage -= CountColoredBirds(Singleton<GameBoardManager>.Instance.GetChainController().ChainUtils.GetChain(3));

            if (damage < 0)
            {
                UpdateHealPoints(damage);

                if (!CheckDeath() && _isActive)
                {
                    StartAnim((int)BossAnimator.StateBossAnim.hit);
                }
            }
        }

        /// <summary>
        /// Counts birds of the boss colour in the chain, while birds of another colour add nothing.
        /// Any element that is not a GameElementColored adds a bonus of 1, but only when at least
        /// one bird matched. For example, two matches, one other colour and one non-coloured
        /// element give 2 + 1 = 3.
        /// </summary>
        private int CountColoredBirds(List<GameBoardPoint> points)
        {
            int damageDealt = 0;
            int anotherColorElementsCounter = 0;

            int maxPoints = points.Count;
            if (maxPoints > 0)
            {
                for (int p = 0; p < maxPoints; ++p)
                {
                    var bird = Singleton<GameUtils>.Instance.GetElementByCoordinates(points[p]) as GameElementColored;

                    if (bird != null)
                    {
                        if (bird.Color == Color)
                        {
                            ++damageDealt;
                        }
                    }
                    else
                    {
                        // Set to 1 rather than incremented, so the bonus is at most 1 per chain.
                        anotherColorElementsCounter = 1;
                    }
                }
            }

            return damageDealt > 0 ? (damageDealt + anotherColorElementsCounter) : damageDealt;
        }

        /// <summary>
        /// At 0 HP it removes the boss from the chain being built, if the element is in the Updated
        /// state, and triggers a blow-up at the centre, then returns whether the boss is dead.
        /// </summary>
        bool CheckDeath()
        {
            if (_bossHp <= 0)
            {
                _logger.LogFormat(this, "Boss death");
                if (State == ElementState.Updated)
                {
                    Singleton<GameBoardManager>.Instance.GetChainController().ChainUtils.RemoveElementFromChain(base.Center, 1);
                }
                Singleton<GameBoardManager>.Instance.SetBlowupBirds(base.Center, true);
            }

            return _bossHp <= 0;
        }

        /// <summary>
        /// Ignored while the boss is off-screen. For example, a counter of 2 becomes 3, resets to
        /// 0, reports a spawn if HP remains, and the label shows 3 again.
        /// </summary>
        private void UpdateActionsCounter()
        {
            if (!_isActive)
                return;

            ++_actionCounter;
            if (_actionCounter == 3)
            {
                _actionCounter = 0;

                if (_bossHp > 0)
                {
                    Singleton<GameEventManager>.Instance.ReportBossSpawn();
                }
            }

            CountAction = (3 - _actionCounter).ToString();
        }

        /// <summary>
        /// After each board move, the boss is active when its centre's y is below the top bound. It
        /// reports and logs only on a change of state or on the first call, and it starts the idle
        /// animation on becoming active.
        /// </summary>
        private void CheckBossActive(float dY)
        {
            {
                _isActive = Singleton<GameUtils>.Instance.PointToCoords(Center).y < Singleton<GameUtils>.Instance.GetTopBound();
                if (!_prevStateActive.HasValue || _prevStateActive != _isActive)
                {
                    _prevStateActive = _isActive;
                    Singleton<GameEventManager>.Instance.ReportBossActive(_isActive);

                    if (_isActive)
                    {
                        StartAnim((int)BossAnimator.StateBossAnim.idle);
                    }

                    _logger.LogFormat(this, "Boss active = {0}", _isActive);
                }
            }
        }

        /// <summary>
        /// Spawning itself happens in OnAnimationCompleted, once the show animation ends.
        /// </summary>
        private void SpawnBossMinions()
        {
            StartAnim((int)BossAnimator.StateBossAnim.show, null, OnAnimationCompleted);
        }

        /// <summary>
        /// For each of the three slots, it picks a random free visible position and a roll from 0
        /// to 99. It then takes the first table entry, in enumeration order, whose cumulative
        /// threshold is at least the roll. With thresholds 30, 80 and 100 and a roll of 45, the
        /// second entry spawns. If the roll is above every threshold, that slot spawns nothing.
        /// </summary>
        void OnAnimationCompleted(object data)
        {
            var tmpPoints = Singleton<GameUtils>.Instance.GetVisibleAvailablePostions();

            _spawnAdditionalBirds = _spawnAdditionalBirds ? Singleton<GameBoardManager>.Instance.GetSimpleBirdsCounter() < 30 : Singleton<GameBoardManager>.Instance.GetSimpleBirdsCounter() < 15;

            _logger.Log(this, "<color=yellow>===========SPAWN============</color>");

            for (int i = 0; i < 3; ++i)
            {
                if (_spawnBirds[i] == null)
                    continue;

                int index = Singleton<GameUtils>.Instance.GetRandomGenerator().Next(tmpPoints.Count);
                // The int overload of Random.Range excludes its upper bound, so the roll is 0 to
                // 99.
                int value = UnityEngine.Random.Range(0, 100);
                _logger.LogFormat(this, "<color=yellow>Chance = {0}</color>", value);

                foreach (KeyValuePair<BossConsts.ElementType, float> next in _spawnBirds[i])
                {
                    if (next.Value >= value)
                    {
                        switch (next.Key)
                        {
                            case BossConsts.ElementType.BirdMedic:
                                {
                                    var medicColor = Singleton<GameUtils>.Instance.GetRandomColor();
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} BirdMedic = {1}</color>", i, medicColor);
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], (ElementType)next.Key, medicColor);
                                    break;
                                }
                            case BossConsts.ElementType.BirdRandom:
                                {
                                    Model.Game.Birds.Color availableRandString = (Model.Game.Birds.Color)Singleton<GameUtils>.Instance.GetRandomColor();
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} = {1}</color>", i, availableRandString);
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], ElementType.BirdSimple, (int)availableRandString);
                                }
                                break;
                            case BossConsts.ElementType.BirdGood:
                                {
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} BirdGood = {1}</color>", i, Color);
                                    // A good bird takes the boss's own colour, so matching it can
                                    // damage the boss.
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], ElementType.BirdSimple, (int)Color);
                                }
                                break;
                            case BossConsts.ElementType.BirdBad:
                                {
                                    // A bad bird gets a random colour from GameUtils, given the
                                    // boss colour, which the log line below records as excluded.
                                    var colorBad = Singleton<GameUtils>.Instance.GetRandomColor((int)Color);
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} BirdBad (exclude {1}) = {2}</color>", i, Color, (Model.Game.Birds.Color)colorBad);
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], ElementType.BirdSimple, colorBad);
                                }
                                break;
                            case BossConsts.ElementType.BirdZombie5:
                                {
                                    // All zombie variants spawn as ElementType.BirdZombie, with 5,
                                    // 7 or 3 passed as the third argument.
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], ElementType.BirdZombie, 5);
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} BirdZombie5</color>", i);
                                }
                                break;
                            case BossConsts.ElementType.BirdZombie7:
                                {
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], ElementType.BirdZombie, 7);
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} BirdZombie7</color>", i);
                                }
                                break;
                            case BossConsts.ElementType.BirdZombie:
                                {
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], ElementType.BirdZombie, 3);
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} BirdZombie</color>", i);
                                }
                                break;
                            default:
                                {
                                    _logger.LogFormat(this, "<color=yellow>Spawn {0} {1}</color>", i, (ElementType)next.Key);
                                    // Casts the BossConsts type straight to ElementType, so this
                                    // path depends on the two enums sharing numeric values.
                                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], (ElementType)next.Key, -1);
                                }
                                break;
                        }
                        
                        Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.SimpleBirdBlowup, Singleton<GameUtils>.Instance.PointToCoords(tmpPoints[index]));

                        // Removing the used position keeps later slots and the extra birds from
                        // landing on the same cell.
                        tmpPoints.RemoveAt(index);
                        // Stops at the first entry that matches, so each slot spawns at most one
                        // bird.
                        break;
                    }
                }
            }

            // The extra random simple birds are numbered 3 to 5 in the logs, following the three
            // table slots.
            if (_spawnAdditionalBirds)
            {
                for (int i = 0; i < 3; ++i)
                {
                    int index = Singleton<GameUtils>.Instance.GetRandomGenerator().Next(tmpPoints.Count);
                    var color = Singleton<GameUtils>.Instance.GetRandomColor();
                    _logger.LogFormat(this, "<color=yellow>Spawn {0} BirdRandom = {1}</color>", 3 + i, (Model.Game.Birds.Color)color);
                    Singleton<GameBoardManager>.Instance.SpawnBird(tmpPoints[index], ElementType.BirdSimple, color);
                    Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.SimpleBirdBlowup, Singleton<GameUtils>.Instance.PointToCoords(tmpPoints[index]));
                    tmpPoints.RemoveAt(index);
                }
            }

            // The board is repositioned once, after every spawn has been placed.
            Singleton<GameBoardManager>.Instance.UpdateGameBoardPosition();
        }

        /// <summary>
        /// Integer arithmetic truncates toward zero. For example, full HP 75 and damage -10 give
        /// -750 / 100 = -7. It then reports the BossHP boost as applied.
        /// </summary>
        private void DealBoostDamage(int damage)
        {
            UpdateHealPoints(_fullBossHp * damage / 100);
            Singleton<BoostApplier>.Instance.OnBoostApplied(BubbleBirds5.Model.Boosts.GameBoostType.BossHP, true);
        }
        #endregion
    }
}
