/*
 * Drives the boss health bar from global game events, listening only while this component is
 * enabled. SetActiveBossProgress switches both the component and the bar, which also subscribes or
 * unsubscribes the listeners. An HP change is only stored; the bar moves when a damage effect
 * started by a bird of the boss's color finishes. A boss color change recolors the bar, and a new
 * round refills it.
 */
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using Birds = BubbleBirds5.Model.Game.Birds;
using UnityEngine;
using Color = UnityEngine.Color;
using CalveVel.Helpers.Singleton;
using System.Collections;

namespace BubbleBirds5.View.Game
{
    public class BossHealthManager : MonoBehaviour
    {
        [SerializeField] private BossHealth _bossProgressBar;
        /// <summary>
        /// The bar's local y captured in Start. Activation places the bar relative to this saved
        /// value, so repeated calls do not add up.
        /// </summary>
        private float _bossProgressBarPosY;
        private bool _isActiveBossProgressBar;

        /// <summary>
        /// The latest boss HP, where 1 means full. It is applied to the bar only when a damage
        /// animation ends.
        /// </summary>
        private float _currentHP = 1;
        /// <summary>
        /// Allows one damage animation at a time. OnEndAnimDamage clears it, and so does every HP
        /// change.
        /// </summary>
        private bool _isStartAnimDamage = false;
        /// <summary>
        /// The transform of the bird that started the current damage animation.
        /// </summary>
        private Transform _startPointDamage;

        public bool IsActiveBossProgressBar { get { return _isActiveBossProgressBar; }}

        private void Start()
        {
            _bossProgressBarPosY = _bossProgressBar.transform.localPosition.y;
            _bossProgressBar.SetColor(Birds.Color.Blue);
            _currentHP = 1;
            ResetProgressBar();
        }

        private void OnEnable()
        {
            GEvents.AddListener<GE_Game.BossColorChange>(ColorChanged);
            GEvents.AddListener<GE_Game.BossHitPointChange>(HPChanged);
            GEvents.AddListener<GE_Game.ColoredBirdMatchAnimStart>(OnAnimDamage);
            GEvents.AddListener<GE_Game.StartRoundGame>(OnStartNewRound);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Game.BossColorChange>(ColorChanged);
            GEvents.RemoveListener<GE_Game.BossHitPointChange>(HPChanged);
            GEvents.RemoveListener<GE_Game.ColoredBirdMatchAnimStart>(OnAnimDamage);
            GEvents.RemoveListener<GE_Game.StartRoundGame>(OnStartNewRound);
        }

        public void SetActiveBossProgress(bool isActive)
        {
            _isActiveBossProgressBar = isActive;
            // Changing enabled runs OnEnable or OnDisable, so the event listeners follow the bar's
            // visibility.
            enabled = isActive;

            if (isActive)
            {
                _bossProgressBar.IsActiveProgress = true;
                var posNewProgressBar = _bossProgressBar.transform.localPosition;
                // The bar sits 70 units above its starting y; for example, a saved y of -200 puts
                // it at -130.
                posNewProgressBar.y = _bossProgressBarPosY + 70;
                _bossProgressBar.transform.localPosition = posNewProgressBar;
            }
            else
            {
                _bossProgressBar.IsActiveProgress = false;
            }
        }

        public float GetTopOffset()
        {
            return _bossProgressBar.TopOffest;
        }

        void HPChanged(BossHitPointChange data)
        {
            _currentHP = data.CurrentBossHp;
            // Clearing the flag here lets the next matching bird start a new damage animation even
            // if one is still playing.
            _isStartAnimDamage = false;
        }

        void ColorChanged(BossColorChange data)
        {
            _bossProgressBar.SetColor(data.CurrentBossColor);
        }

        void OnStartNewRound(StartRoundGame e)
        {
            ResetProgressBar();
        }

        /// <summary>
        /// Looked up from the board manager singleton on every access.
        /// </summary>
        private GameElementBoss Boss
        {
            get { return Singleton<GameBoardManager>.Instance.GetBossReference(); }
        }

        private void OnAnimDamage(GE_Game.ColoredBirdMatchAnimStart data)
        {
            if (_isStartAnimDamage)
            {
                return;
            }

            // Only colored birds whose color equals the boss's current color start the animation,
            // and all others are ignored.
            if (data.Bird is GameElementColored)
            {
                GameElementColored birdDamage = data.Bird as GameElementColored;
                if (birdDamage.Color == Boss.Color)
                {
                    _isStartAnimDamage = true;
                    _startPointDamage = birdDamage.transform;
                    StartAnimDamage(birdDamage);
                }
            }
        }

        /// <summary>
        /// Packs the boss and bird positions into a Hashtable for the effect, dims the scene with a
        /// 0.3 shade, and plays the boss-damage effect with OnEndAnimDamage as its callback.
        /// </summary>
        private void StartAnimDamage(GameElementBase birdDamage)
        {
            AnimBossDamageData animeData = new AnimBossDamageData()
            {
                BossDamageTopPoint = Boss.PointBottomAnimDamage,
                BossPoint = Boss.transform,
                TimeAnim = 1.3f,
                ColorBird = Boss.Color,
                GameBoardStartPoint = birdDamage.Center,
                StartPoint = birdDamage.transform.position
            };
           
            Hashtable animData = new Hashtable();
            animData.Add("bossDamageAnimData",animeData);

            BulletEffectManager.Instance.ShowShade(.3f);
            GameElementEffects.Instance.PlayEffect(AnimationType.BossDamage, birdDamage.transform.position, OnEndAnimDamage, animData);
        }

        /// <summary>
        /// When the effect ends, the bar animates to the most recently received HP and the shade is
        /// hidden.
        /// </summary>
        private void OnEndAnimDamage()
        {
            _isStartAnimDamage = false;
            _bossProgressBar.AnimaProgress(_currentHP, OnEndAnimHP);
            BulletEffectManager.Instance.HideShade();
        }

        private void ResetProgressBar()
        {
            _bossProgressBar.SetProgress(1);
        }

        private void OnEndAnimHP()
        {
        }
        
    }

    /// <summary>
    /// Carries the positions, duration and color that the boss-damage effect reads from its
    /// Hashtable.
    /// </summary>
    public class AnimBossDamageData
    {
        public Transform BossDamageTopPoint;
        public Transform BossPoint;
        public Vector3 StartPoint = Vector3.zero;
        /// <summary>
        /// Defaults to one second, though StartAnimDamage sets 1.3.
        /// </summary>
        public float TimeAnim = 1;
        public Birds.Color ColorBird = Birds.Color.Blue;
        public GameBoardPoint GameBoardStartPoint;
    }
}
