/*
 * Map button for a single level. Its look follows a state derived from the base Enabled and Active
 * flags (current, completed or unavailable), setting colours, scale, the current-level particle
 * effect, the star table and the activator children. Assigning Level picks the goal icon,
 * difficulty marker and reward hint. Assigning LevelProgress subscribes to its Change event and
 * shows the earned stars. ShowAnimControl tweens between states, and ShowAnimationNewStars
 * staggers stars above OldStars while blocking state refreshes until its callback. Clicks raise
 * Clicked unless Locked.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Model.Level;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.View.Map.Controls
{
    public class LevelControl : MapControl
    {
        #region STATE CONTROLL BTN ABOUT

        /// <summary>
        /// Colour set for one button state; StatesData holds one per StateBtn value and GetState
        /// looks it up by state.
        /// </summary>
        public sealed class ContainerState
        {
            public StateBtn state;
            public Color goal;
            public Color light;
            public Color btn;
            public Color btnTap;
        }

        /// <summary>
        /// Static, so the lazily built AvatarStarsOffset is computed once and shared by every
        /// LevelControl.
        /// </summary>
        private static bool _isAvatarStarsOffsetInitialized;
        private static bool _isTableOffsetInitialized;
        private static Vector3 _avatarStarsOffset;
        private static float _tableOffsetX;

        #endregion

        #region FIELDS

        [SerializeField]
        private UISprite _levelGoalSprite;

        [SerializeField]
        private UISprite _levelGoalSpriteShadow;

        [SerializeField]
        private UILabel _levelNumberLabel;

        [SerializeField]
        private UISprite _sprBtnColored;

        #region STATE BTN CONTROLLING

        [SerializeField]
        private UIButton _levelButton;

        /// <summary>
        /// The length of this array sets how many star slots ApplyLevelProgress walks, so
        /// _ObjActiveStars and _fxActiveStars need at least as many elements.
        /// </summary>
        [SerializeField]
        private UnityEngine.Animation[] _animStars;

        [SerializeField]
        private GameObject[] _ObjActiveStars;

        [SerializeField]
        private GameObject[] _fxActiveStars;

        /// <summary>
        /// Played by OnStarAnimControl when moving to the current state; may be left null.
        /// </summary>
        [SerializeField]
        private ParticleSystem _openLevelFX;

        [SerializeField]
        private ParticleSystem _currentLevelFX;

        /// <summary>
        /// Seconds the scale tween of _currentLevelFX takes when it is shown or hidden.
        /// </summary>
        [SerializeField]
        private float _speedAnimShowCurParticleFX = 0.4f;

        /// <summary>
        /// Full scale of _currentLevelFX when shown; hiding tweens it toward a tenth of this while
        /// the particles stop.
        /// </summary>
        [SerializeField]
        private Vector3 _maxSizeCurPaticleFX;

        [SerializeField]
        private Transform _effectsTransform;

        [SerializeField]
        private int _levelNumber;

        /// <summary>
        /// Shown for completed levels and whenever ApplyLevelProgress finds at least one star.
        /// </summary>
        [SerializeField]
        private GameObject _starsTable;

        /// <summary>
        /// Visible only while the button is pressed.
        /// </summary>
        [SerializeField]
        private UISprite _lightTap;

        /// <summary>
        /// The state colours below are read into StatesData when that list is first built; later
        /// changes to these fields are not picked up.
        /// </summary>
        [Header("Color state btn")]
        [SerializeField]
        private Color _clBtnNoAvaliable;

        [SerializeField]
        private Color _clBtnNoAvaliableTap;

        [SerializeField]
        private Color _clGoalNoAvaliable;

        [SerializeField]
        private Color _clBtnActive;

        [SerializeField]
        private Color _clBtnActiveTap;

        [SerializeField]
        private Color _clGoalActive;

        [SerializeField]
        private Color _clLightTapActive;

        [SerializeField]
        private Color _clBtnCompleted;

        [SerializeField]
        private Color _clBtnCompletedTap;

        [SerializeField]
        private Color _clGoalCompleted;

        [SerializeField]
        private Color _clLightTapCompleted;

        [SerializeField]
        private StateButtonActivator _stateButtonActivator;

        [SerializeField]
        private LevelGoalActivator _levelGoalActivator;

        [SerializeField]
        private LevelDifficultyActivator _levelDifficultyActivator;

        private List<ContainerState> _statesData;

        /// <summary>
        /// Button scale in the current state; the state tween lerps between this and Vector3.one,
        /// so halfway gives 1.05.
        /// </summary>
        private Vector3 _currentBtnScale = new Vector3(1.1f, 1.1f, 1.1f);

        /// <summary>
        /// Seconds added after the last scheduled star before WaitEndAnimationStars runs the
        /// callback.
        /// </summary>
        private float animStarLenght = 3f;

        /// <summary>
        /// Stagger step for new stars: the first new star starts after 0.5 s, the second after 1.0
        /// s, and so on.
        /// </summary>
        private float betweenStarDelay = 0.5f;

        private float _offsetX;
        #endregion

        private ILevelProgress _levelProgress;
        private LevelFileData _level;
        /// <summary>
        /// Tween progress from 0 to 1, read by OnUpdateLerpAnimationState.
        /// </summary>
        private float _lerpAnimState = 0;
        private StateBtn _animState;

        /// <summary>
        /// Set from the first new-star animation until WaitEndAnimationStars ends; while true,
        /// SetActiveStateBtn returns without changing anything.
        /// </summary>
        private bool _isStarAnimationStarted;

        [SerializeField]
        private LevelRewardHint _rewardHint;

        #region Actions

        public event Action<LevelControl> Clicked;
        private bool _locked;
        #endregion

        /// <summary>
        /// When true, clicks are ignored with no sound and no Clicked event; the button still looks
        /// and stays enabled.
        /// </summary>
        public bool Locked
        {
            get
            {
                return _locked;
            }

            set
            {
                _locked = value;
            }
        }

        #endregion

        #region PROPERTIES

        public enum StateBtn
        {
            current = 0,
            completed = 1,
            noActive = 2
        }

        /// <summary>
        /// Enabled and Active gives current, Enabled but not Active gives completed, and not
        /// Enabled gives noActive whatever Active is.
        /// </summary>
        private StateBtn CurrentState
        {
            get
            {
                if (Enabled)
                {
                    if (Active)
                    {
                        return StateBtn.current;
                    }
                    else
                    {
                        return StateBtn.completed;
                    }
                }
                else
                {
                    return StateBtn.noActive;
                }
            }
        }

        /// <summary>
        /// Built on first use; the noActive entry uses the unavailable-goal colour for both light
        /// and goal.
        /// </summary>
        private List<ContainerState> StatesData
        {
            get
            {
                if (_statesData == null || _statesData.Count == 0)
                {
                    _statesData = new List<ContainerState>()
                    {
                        new ContainerState()
                        {
                            state = StateBtn.current,
                            light = _clLightTapActive,
                            goal = _clGoalActive,
                            btn = _clBtnActive,
                            btnTap = _clBtnActiveTap
                        },
                        new ContainerState()
                        {
                            state = StateBtn.completed,
                            light = _clLightTapCompleted,
                            goal = _clGoalCompleted,
                            btn = _clBtnCompleted,
                            btnTap = _clBtnCompletedTap
                        },
                        new ContainerState()
                        {
                            state = StateBtn.noActive,
                            light = _clGoalNoAvaliable,
                            goal = _clGoalNoAvaliable,
                            btn = _clBtnNoAvaliable,
                            btnTap = _clBtnNoAvaliableTap
                        }
                    };
                }
                return _statesData;
            }
        }

        /// <summary>
        /// Fixed lift of 50 units on Y applied to the avatar point for levels that show stars.
        /// </summary>
        private static Vector3 AvatarStarsOffset
        {
            get
            {
                {
                    if (!_isAvatarStarsOffsetInitialized)
                    {
                        _isAvatarStarsOffsetInitialized = true;
                        _avatarStarsOffset = new Vector3(0, 50, 0);
                    }

                    return _avatarStarsOffset;
                }
            }
        }

        /// <summary>
        /// With zero stars or while Active, the point is returned as it is. Otherwise it is first
        /// moved to _avatarStartPosition plus the offset, e.g. start (10, 20, 0) becomes (10, 70,
        /// 0); this includes the case where LevelProgress is null.
        /// </summary>
        public override Transform AvatarTransform
        {
            get
            {
                if ((LevelProgress != null && LevelProgress.Stars == 0) || Active)
                {
                    return _myAvatarPoint;
                }

                _myAvatarPoint.localPosition = _avatarStartPosition + AvatarStarsOffset;
                return _myAvatarPoint;
            }
        }

        public Transform EffectsTransform
        {
            get { return _effectsTransform; }
        }

        /// <summary>
        /// Setting the level reapplies goal and difficulty visuals, then the state visuals.
        /// </summary>
        public LevelFileData Level
        {
            get { return _level; }
            set
            {
                _level = value;
                ApplyLevel(Level);
                ApplyProperties();
            }
        }

        /// <summary>
        /// Unsubscribes from the old progress before swapping, so reassigning the same object never
        /// leaves a second handler. Stars are applied without animation.
        /// </summary>
        public ILevelProgress LevelProgress
        {
            get { return _levelProgress; }
            set
            {
                if (_levelProgress != null)
                {
                    _levelProgress.Change -= LevelProgressOnChange;
                }

                _levelProgress = value;
                ApplyLevelProgress(LevelProgress);
                ApplyProperties();

                if (_levelProgress != null)
                {
                    _levelProgress.Change += LevelProgressOnChange;
                }
            }
        }

        /// <summary>
        /// Both Active and Enabled feed CurrentState, so each setter refreshes the visuals right
        /// away.
        /// </summary>
        public override bool Active
        {
            get { return base.Active; }
            set
            {
                base.Active = value;
                ApplyProperties();
            }
        }

        /// <summary>
        /// Also writes the number into the label; the label must be assigned before this setter
        /// runs.
        /// </summary>
        public int LevelNumber
        {
            get
            {
                return _levelNumber;
            }

            set
            {
                _levelNumber = value;
                _levelNumberLabel.text = _levelNumber.ToString();
            }
        }

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                ApplyProperties();
            }
        }

        #endregion

        #region PUBLIC API

        /// <summary>
        /// Init(7) gives ID "Level 7" and LevelNumber 7.
        /// </summary>
        public void Init(int numLev)
        {
            ID = "Level " + numLev;
            LevelNumber = numLev;
        }

        #endregion

        #region EVENT HANDLERS
        #region MONOBEHAVIOUR

        /// <summary>
        /// Assigns onClick rather than adding to it, replacing any handler set earlier on that
        /// listener.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            UIEventListener.Get(_levelButton.gameObject).onClick = OnLevelButtonClicked;
        }

        /// <summary>
        /// The listener is added on enable and removed on disable, so it is only registered while
        /// the object is active.
        /// </summary>
        private void OnEnable()
        {
            GEvents.AddListener<ConnectToFacebook>(OnConnectToFB);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<ConnectToFacebook>(OnConnectToFB);
        }

        /// <summary>
        /// Unsubscribes so the progress object no longer calls into a destroyed control.
        /// </summary>
        private void OnDestroy()
        {
            if (_levelProgress != null)
            {
                _levelProgress.Change -= LevelProgressOnChange;
            }
        }

        /// <summary>
        /// Editor context-menu helpers that preview the state tween.
        /// </summary>
        [ContextMenu("TestColor1")]
        private void TestColor1()
        {
            ShowAnimControl(StateBtn.current);
        }

        [ContextMenu("TestColor2")]
        private void TestColor2()
        {
            ShowAnimControl(StateBtn.completed);
        }
        #endregion

        /// <summary>
        /// Plays the open-level effect for the target state, then tweens _lerpAnimState from 0 to 1
        /// over one second. OnUpdateLerpAnimationState redraws on each update, and onCompleteAnim
        /// runs at the end.
        /// </summary>
        public void ShowAnimControl(StateBtn needState, Action onCompleteAnim = null)
        { 
            DOTween.Kill(gameObject);
            _lerpAnimState = 0;
            _animState = needState;
            OnStarAnimControl(needState);
            DOTween.To(() => { return _lerpAnimState; }, (x) => _lerpAnimState = x, 1, 1).
                OnUpdate(OnUpdateLerpAnimationState).
                OnComplete(() =>
                {
                    if (onCompleteAnim != null)
                    {
                        onCompleteAnim();
                    }
                });
        }

        /// <summary>
        /// Stars above OldStars animate in turn. onEndAnim still fires after animStarLenght (3 s)
        /// when no star is new.
        /// </summary>
        public void ShowAnimationNewStars(Action onEndAnim)
        {
            ApplyLevelProgress(LevelProgress, onEndAnim, true);
        }

        /// <summary>
        /// Clears the animation flag but does not redraw the state; the next ApplyProperties call
        /// applies it.
        /// </summary>
        private IEnumerator WaitEndAnimationStars(float time, Action onEndAnim)
        {
            yield return new WaitForSeconds(time);
            _isStarAnimationStarted = false;
            if (onEndAnim != null)
            {
                onEndAnim();
            }
        }

        public void PlayRewardHintAnimation(Action callback = null)
        {
            _rewardHint.PlayRewardHintAnimation(callback);
        }

        #region INTERNALS

        /// <summary>
        /// Change events redraw the stars without animation.
        /// </summary>
        private void LevelProgressOnChange(ILevelProgress levelProgress)
        {
            ApplyLevelProgress(levelProgress);
        }

        /// <summary>
        /// Refreshes state visuals, which are skipped during star animation, and always syncs the
        /// button's enabled flag with Enabled.
        /// </summary>
        private void ApplyProperties()
        {
            SetActiveStateBtn();
            _levelButton.isEnabled = Enabled;
        }

        ContainerState GetState(StateBtn state)
        {
            return StatesData.Find((ContainerState val) => { return val.state == state; });
        }

        private void SetActiveStateBtn(bool isPressed = false)
        {
            if (_isStarAnimationStarted)
            {
                return;
            }

            // Colours are picked from the same state the switch below uses.
            ContainerState keyState = GetState(CurrentState);

            switch (CurrentState)
            {
                case StateBtn.current:
                    SetActiveParticleCurLevel(true);
                    NGUITools.SetActive(_starsTable, false);

                    transform.localScale = _currentBtnScale;
                    break;

                case StateBtn.completed:
                    SetActiveParticleCurLevel(false);
                    NGUITools.SetActive(_starsTable, true);
                    transform.localScale = Vector3.one;
                    break;

                case StateBtn.noActive:

                    SetActiveParticleCurLevel(false);
                    NGUITools.SetActive(_starsTable, false);
                    transform.localScale = Vector3.one;
                    break;
            }

            _stateButtonActivator.SetActiveState(CurrentState);
            SetColorBtn(keyState.goal, keyState.light, keyState.btn, keyState.btnTap, isPressed);

            // Shows the tap light only while the button is pressed.
            NGUITools.SetActive(_lightTap.gameObject, isPressed);
        }

        /// <summary>
        /// The scale tween targets _currentLevelFX, so the Kill call stops any tween still running
        /// in the other direction first; Play and Stop also act on child particle systems.
        /// </summary>
        private void SetActiveParticleCurLevel(bool isActive)
        {
            if (isActive)
            {
                DOTween.Kill(_currentLevelFX);
                DOTween.To(() => { return _currentLevelFX.transform.localScale; },
                    (x) => { _currentLevelFX.transform.localScale = x; },
                    _maxSizeCurPaticleFX, _speedAnimShowCurParticleFX).SetEase(Ease.Linear).SetTarget(_currentLevelFX);
                _currentLevelFX.Play(true);
            }
            else
            {
                DOTween.Kill(_currentLevelFX);
                DOTween.To(() => { return _currentLevelFX.transform.localScale; },
                    (x) => { _currentLevelFX.transform.localScale = x; },
                    _maxSizeCurPaticleFX * 0.1f, _speedAnimShowCurParticleFX).SetEase(Ease.Linear).SetTarget(_currentLevelFX);
                _currentLevelFX.Stop(true);
            }
        }

        #region STATE BTN CONTROLLING

        /// <summary>
        /// The label is always white, with its effect colour halfway between black and the button
        /// colour, e.g. pure red (1, 0, 0) gives (0.5, 0, 0).
        /// </summary>
        private void SetColorBtn(Color goal, Color light, Color btn, Color btnTap, bool isPressed = false)
        {
            _lightTap.color = light;

            _levelGoalSprite.color = goal;

            _levelNumberLabel.color = Color.white;
            _levelNumberLabel.effectColor = Color.Lerp(Color.black, btn, 0.5f);
        }

        /// <summary>
        /// Only the current state plays an effect; the other states do nothing here.
        /// </summary>
        private void OnStarAnimControl(StateBtn needState)
        {
            switch (needState)
            {
                case StateBtn.current:
                    if (_openLevelFX != null)
                    {
                        _openLevelFX.gameObject.SetActive(true);
                        _openLevelFX.Play(true);                
                    }           
                    break;
                case StateBtn.completed:                
                    break;
                case StateBtn.noActive:
                    break;
            }
        }

        /// <summary>
        /// For current, the look blends from the noActive colours to the current ones and the scale
        /// grows from 1 to 1.1. For completed, it blends from the current colours to the completed
        /// ones and the scale shrinks back.
        /// </summary>
        private void OnUpdateLerpAnimationState()
        {
            ContainerState container_state_finish = null;
            ContainerState container_state_start = null;

            switch (_animState)
            {
                case StateBtn.current:
                    container_state_finish = GetState(StateBtn.current);
                    container_state_start = GetState(StateBtn.noActive);
                    transform.localScale = Vector3.Lerp(Vector3.one, _currentBtnScale, _lerpAnimState);
                    break;
                case StateBtn.completed:
                    container_state_finish = GetState(StateBtn.completed);
                    container_state_start = GetState(StateBtn.current);
                    transform.localScale = Vector3.Lerp(_currentBtnScale, Vector3.one, _lerpAnimState);
                    break;
                case StateBtn.noActive:
                    break;
            }


            SetColorBtn(Color.Lerp(container_state_start.goal, container_state_finish.goal, _lerpAnimState),
                   Color.Lerp(container_state_start.light, container_state_finish.light, _lerpAnimState),
                   Color.Lerp(container_state_start.btn, container_state_finish.btn, _lerpAnimState),
                   Color.Lerp(container_state_start.btnTap, container_state_finish.btnTap, _lerpAnimState));
        }

        #endregion

        #region STAR LOGIC

        /// <summary>
        /// Assigns the field directly, skipping the setter, so no Change subscription is made; then
        /// animates stars from 0 to 3.
        /// </summary>
        [ContextMenu("TestStars")]
        private void TestStars()
        {
            var levelProgress = CalveVel.Profile.Progress.LevelProgress.Create("Level 1", 3, 0);
            levelProgress.OldStars = 0;
            levelProgress.Stars = 3;

            _levelProgress = levelProgress;

            ShowAnimationNewStars(null);
        }

        /// <summary>
        /// Plays the fast-show clip on every star, stopping any other clip on it.
        /// </summary>
        [ContextMenu("Test fast show")]
        private void TestFastShow()
        {
            foreach (var anim in _animStars)
            {
                anim.Play("StarMapFastShow", PlayMode.StopAll);
            }
        }

        /// <summary>
        /// Walks every star slot. With withAnim, it schedules new stars and then the end callback;
        /// otherwise it only switches star objects on or off.
        /// </summary>
        private void ApplyLevelProgress(ILevelProgress levelProgress, Action onEndAnim = null, bool withAnim = false)
        {
            int len = _animStars.Length;
            float time = 0;

            for (int i = 0; i < len; i++)
            {
                // Slot i holds a star when i + 1 is at most Stars. It is new when i + 1 exceeds
                // OldStars, e.g. OldStars 1 and Stars 3 leaves slot 0 static and makes slots 1 and
                // 2 new.
                var hasStar = levelProgress != null && (i + 1 <= levelProgress.Stars && levelProgress.Stars > 0);
                var isNewStar = hasStar && i + 1 > levelProgress.OldStars;

                if (hasStar)
                {
                    // The star table is switched on here but never switched off by this method.
                    NGUITools.SetActive(_starsTable, true);

                    if (isNewStar && withAnim)
                    {
                        // With the example above, slot 1 is scheduled at 0.5 s and slot 2 at 1.0
                        // s.
                        _isStarAnimationStarted = true;
                        time += betweenStarDelay;
                        StartCoroutine(PlayAnimStarWithDelay(time, i));
                    }
                    else
                    {
                        NGUITools.SetActive(_ObjActiveStars[i], true);
                        NGUITools.SetActive(_fxActiveStars[i], false);
                    }
                }
                else
                {
                    NGUITools.SetActive(_ObjActiveStars[i], false);
                }
            }

            if (withAnim)
            {
                // The end wait is the last stagger time plus 3 s, e.g. 1.0 + 3 = 4.0 s for two new
                // stars.
                time += animStarLenght;
                StartCoroutine(WaitEndAnimationStars(time, onEndAnim));
            }
        }

        /// <summary>
        /// Hides the static star at once so the animation clip can reveal it after the delay;
        /// delays are counted from the same start, which gives the stagger.
        /// </summary>
        private IEnumerator PlayAnimStarWithDelay(float delay, int numStar)
        {
            NGUITools.SetActive(_ObjActiveStars[numStar], false);

            yield return new WaitForSeconds(delay);

            _animStars[numStar].Play("StarMapAnimShow");
        }

        #region SOCIAUL LOGIC

        private void OnConnectToFB(ConnectToFacebook data)
        {

        }
        #endregion

        #endregion

        /// <summary>
        /// A null level leaves every visual unchanged.
        /// </summary>
        private void ApplyLevel(LevelFileData level)
        {
            if (level == null)
            {
                return;
            }

            switch (level.LevelGoal)
            {
                case LevelGoal.Animal:
                    _levelGoalSprite.spriteName = "icon_btnMap_animals";
                    break;

                case LevelGoal.Boss:
                    _levelGoalSprite.spriteName = "icon_btnMap_boss";
                    break;

                // Cages sets no sprite name, so the goal sprite keeps its previous name.
                case LevelGoal.Cages:
                    break;

                case LevelGoal.Nest:
                    _levelGoalSprite.spriteName = "icon_btnMap_nest";
                    break;
            }

            _levelGoalActivator.SetActiveState(level.LevelGoal);
            // The shadow copies the goal sprite's name, and both are marked changed so the sprites
            // redraw.
            _levelGoalSpriteShadow.spriteName = _levelGoalSprite.spriteName;
            _levelGoalSpriteShadow.MarkAsChanged();
            _levelGoalSprite.MarkAsChanged();

            _levelDifficultyActivator.SetActiveState(level.LevelDifficulty);

            _rewardHint.Init(level);
        }

        /// <summary>
        /// Redraws the state with or without the pressed look, which controls the tap light.
        /// </summary>
        void OnPress(bool pressed)
        {
            if (pressed)
            {
                SetActiveStateBtn(true);
            }
            else
            {
                SetActiveStateBtn(false);
            }
        }

        private void OnLevelButtonClicked(GameObject obj)
        {
            if (_locked)
            {
                return;
            }

            Controller.AudioManager.Instance.PlayEffect(Controller.AudioManager.ClipType.TapLevel);
            // Copying to a local keeps the null check and the call on the same delegate.
            var handler = Clicked;
            if (handler != null)
            {
                handler(this);
            }
        }

        #endregion
        #endregion
    }
}
