/*
 * Zombie bird that, every _actionPeriod counted level-proceed steps, tries to turn one random
 * neighbouring bird into a new zombie. Counting is driven by GameEventManager events:
 * LevelReadyAction installs the continue and proceed handlers, LevelContinueAction suspends the
 * zombie until the next proceed, an active cloud keeps it suspended, and GameBoardMoveComplete
 * tracks whether it sits below the top bound. Each counting step runs at the end of the frame in a
 * coroutine, is skipped while a closed sarcophagus covers the zombie, and otherwise either plays a
 * countdown animation or performs the eat. Fillable zombies eat once and then stop counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using DG.Tweening;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Sarcophagus;
using Game.GameElements.GameElement.Components;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using static BubbleBirds5.Game.AnimatorBase;

namespace BubbleBirds5.Game
{
    public class GameElementZombie : GameElementBlinking
    {
        /// <summary>
        /// _actionPeriod is the number of counted steps between eats; _actionCounter counts steps
        /// since the last eat and is set to 0 by Init.
        /// </summary>
        private int _actionPeriod;
        private int _actionCounter = -1;
        private bool _fillableType;
        /// <summary>
        /// _filled is set once a fillable zombie has eaten and stops all further counting; _suspend
        /// pauses counting until ResumeZombie runs.
        /// </summary>
        private bool _filled;
        private bool _suspend;
        /// <summary>
        /// _isBlockAnim is set when a drop, fast-destroy or blow-up pre-starts and then refuses
        /// every other animation type.
        /// </summary>
        private bool _isBlockAnim;
        private bool _isActive = true;

        public void Init(GameBoardPoint elementCenter, int actionPeriod,
            bool subType = false, Dictionary<GameComponentType, IComponentParams> modifiers = null)
        {
            _actionPeriod = actionPeriod;
            _actionCounter = 0;
            _fillableType = subType;
            Init(elementCenter, ElementType.BirdZombie, modifiers);
            // Activity is computed at once so a zombie placed above the top bound does not count
            // before the board first moves.
            CheckZombieActive(0f);

            // Counting handlers are installed only when LevelReadyAction fires; zombies spawned
            // mid-level call SetListeners directly instead.
            Singleton<GameEventManager>.Instance.LevelReadyAction += SetListeners;
            Singleton<GameEventManager>.Instance.GameBoardMoveComplete += CheckZombieActive;
        }

        public override void SetModifierState(GameComponentType componentType, GameComponentState state)
        {
            base.SetModifierState(componentType, state);
            switch (componentType)
            {
                case GameComponentType.Cloud:
                    // Without an active cloud, ResumeZombie is hooked (removed first to avoid a
                    // duplicate) so the next proceed step clears any suspension; with an active
                    // cloud the zombie is suspended and the resume hook removed, so it stays
                    // paused until the cloud state changes.
                    if (state != GameComponentState.Active)
                    {
                        Singleton<GameEventManager>.Instance.LevelProceedAction -= ResumeZombie;
                        Singleton<GameEventManager>.Instance.LevelProceedAction += ResumeZombie;
                    }
                    else
                    {
                        Singleton<GameEventManager>.Instance.LevelProceedAction -= ResumeZombie;
                        _suspend = true;
                    }

                    break;
            }
        }

        public override bool IsValidatePlayAnim(int typeAnim, object data = null)
        {
            var animType = ConvertType<BirdZombieAnimator.AnimTypeZombie>(typeAnim);
            switch (animType)
            {
                case BirdZombieAnimator.AnimTypeZombie.blowUp:
                case BirdZombieAnimator.AnimTypeZombie.drop:
                case BirdZombieAnimator.AnimTypeZombie.fastDestroy:
                    break;
                default:
                    // Destructive animations always reach the base check; all others are refused
                    // once a destructive one has begun.
                    if (_isBlockAnim)
                        return false;
                    break;
            }

            return base.IsValidatePlayAnim(typeAnim, data);
        }

        protected override void OnInitAnimator(IAnimator anim, object data)
        {
            // The animator gets the steps left before the next eat: with a period of 3 and a
            // counter of 1 it receives 2.
            base.OnInitAnimator(anim,
                new BirdZombieAnimator.ParamAnim {CountAction = _actionPeriod - _actionCounter});
        }

        protected override void OnInitStartedAnim(int typeAnim, object data = null)
        {
            var animType = ConvertType<BirdZombieAnimator.AnimTypeZombie>(typeAnim);
            switch (animType)
            {
                case BirdZombieAnimator.AnimTypeZombie.drop:
                    // On drop the sarcophagus is disabled along with the chains and cloud.
                    SetModifiersState(new[]
                        {GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud, GameComponentType.Sarcophagus},
                        GameComponentState.Disabled);
                    break;
            }

            base.OnInitStartedAnim(typeAnim,
                new BirdZombieAnimator.ParamAnim {CountAction = _actionPeriod - _actionCounter});
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            var animType = ConvertType<BirdZombieAnimator.AnimTypeZombie>(typeAnim);
            switch (animType)
            {
                case BirdZombieAnimator.AnimTypeZombie.drop:
                    // The pool return and collection report happen before the base completion
                    // handler runs.
                    Singleton<GameObjectPool>.Instance.ReturnToPool(this);

                    Singleton<GameEventManager>.Instance.ReportBirdCollected();
                    break;
            }

            base.OnCompleteAnim(typeAnim, data);
        }

        protected override void OnPreStartAnim(int typeAnim, bool withDelay = false)
        {
            var animType = ConvertType<BirdZombieAnimator.AnimTypeZombie>(typeAnim);
            switch (animType)
            {
                case BirdZombieAnimator.AnimTypeZombie.drop:
                case BirdZombieAnimator.AnimTypeZombie.fastDestroy:
                case BirdZombieAnimator.AnimTypeZombie.blowUp:
                    _isBlockAnim = true;
                    break;
            }

            base.OnPreStartAnim(typeAnim, withDelay);
        }

        private void SetListeners()
        {
            // Each handler is removed before being added, so repeated calls never subscribe it
            // twice.
            Singleton<GameEventManager>.Instance.LevelContinueAction -= SuspendZombie;
            Singleton<GameEventManager>.Instance.LevelContinueAction += SuspendZombie;
            Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateActionsCounter;
            Singleton<GameEventManager>.Instance.LevelProceedAction += UpdateActionsCounter;
        }

        private void CheckZombieActive(float dY)
        {
            // Active only while the board-space y of Center lies below GetTopBound.
            _isActive = Singleton<GameUtils>.Instance.PointToCoords(Center, true).y <
                        Singleton<GameUtils>.Instance.GetTopBound();
        }

        private void SuspendZombie()
        {
            _suspend = true;
            // The next proceed step runs ResumeZombie, which clears the suspension.
            Singleton<GameEventManager>.Instance.LevelProceedAction -= ResumeZombie;
            Singleton<GameEventManager>.Instance.LevelProceedAction += ResumeZombie;
        }

        private void ResumeZombie()
        {
            _suspend = false;
            Singleton<GameEventManager>.Instance.LevelProceedAction -= ResumeZombie;
            // UpdateActionsCounter is removed and re-added, keeping exactly one subscription.
            Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateActionsCounter;
            Singleton<GameEventManager>.Instance.LevelProceedAction += UpdateActionsCounter;
        }

        private void UpdateActionsCounter()
        {
            // Inactive, filled or suspended zombies ignore the step entirely, so their counter
            // does not move.
            if (!_isActive || _filled || _suspend)
                return;

            StartCoroutine(UpdateActionsCounterCoroutine());
        }

        private IEnumerator UpdateActionsCounterCoroutine()
        {
            yield return new WaitForEndOfFrame();
            // A closed, active sarcophagus cancels this step without counting it.
            if (GetModifierState(GameComponentType.Sarcophagus) == GameComponentState.Active &&
                !((SarcophagusComponent) GetModifier(GameComponentType.Sarcophagus)).IsOpened)
                yield break;
            _actionCounter++;
            // Example with a period of 3: steps 1 and 2 play animation 2, and step 3 resets the
            // counter to 0 and eats.
            if (_actionCounter == _actionPeriod)
            {
                _actionCounter = 0;
                EatNeighbour();
            }
            else
                StartAnim(2);
        }

        private void EatNeighbour()
        {
            // Only a zombie in State 0 eats; the counter has already been reset either way.
            if (State != 0)
                return;

            // Candidates are occupied positions around Center in the default state; the loop
            // removes ineligible ones in place and advances i only when it keeps an entry.
            var potencialVictims = Singleton<GameUtils>.Instance.GetOccupiedPositions(Center, ElementState.Default);
            for (int i = 0; i < potencialVictims.Count;)
            {
                GameElementBase position = Singleton<GameUtils>.Instance.GetElementByCoordinates(potencialVictims[i]);
                // Excluded: positions at or above the top bound, other zombies, X7 bosses, caged
                // birds, X1, X3 and X7 animals, clouded elements, and elements in a closed, active
                // sarcophagus.
                if (Singleton<GameUtils>.Instance.PointToCoords(position.Center, true).y >=
                    Singleton<GameUtils>.Instance.GetTopBound()
                    || position.Type == ElementType.BirdZombie
                    || position.Type == ElementType.BossX7
                    || position.Type == ElementType.BirdCaged
                    || position.Type == ElementType.AnimalX1
                    || position.Type == ElementType.AnimalX3
                    || position.Type == ElementType.AnimalX7
                    || position.GetModifierState(GameComponentType.Cloud) == GameComponentState.Active
                    || position.GetModifierState(GameComponentType.Sarcophagus) == GameComponentState.Active &&
                    !((SarcophagusComponent) position.GetModifier(GameComponentType.Sarcophagus)).IsOpened)
                    potencialVictims.Remove(potencialVictims[i]);
                else
                    i++;
            }

            if (potencialVictims.Count > 0)
            {
                // One eligible position is picked through the shared random generator.
                var victim = potencialVictims[Singleton<GameUtils>.Instance.GetRandomGenerator().Next(potencialVictims.Count)];
                // Only an element whose type's numeric value is below 12 is converted; otherwise
                // nothing is eaten, but the fillable handling and the report below still run.
                if ((int) Singleton<GameUtils>.Instance.GetElementByCoordinates(victim).Type < 12)
                {
                    GameElementBase bird = Singleton<GameUtils>.Instance.GetElementByCoordinates(victim);
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.ZombieEat);
                    // The victim is removed with a 0.3 delay, and a new pooled zombie takes its
                    // position with the same period and fillable flag.
                    Singleton<GameUtils>.Instance.RemoveGameElement(victim, 0.3f);
                    
                    var bz = Singleton<GameElementFactory>.Instance.CreateElement(ElementType.BirdZombie, 0) as GameElementZombie;
                    Dictionary<GameComponentType, IComponentParams> zMods = null;
                    // An active sarcophagus on the victim is carried over to the new zombie as an
                    // initially set sarcophagus.
                    if (bird.GetModifierState(GameComponentType.Sarcophagus) == GameComponentState.Active)
                    {
                        zMods = new Dictionary<GameComponentType, IComponentParams>();
                        zMods.Add(GameComponentType.Sarcophagus, new SarcophagusParams() {InitialState = true});
                    }
                    bz.Init(victim, _actionPeriod, _fillableType, zMods);
                    // The new zombie subscribes right away instead of waiting for
                    // LevelReadyAction.
                    bz.SetListeners();
                    Singleton<GameUtils>.Instance.AddGameElement(bz, ElementType.BirdZombie);
                    bz.StartAnim(0);
                }
            }

            // A fillable zombie is marked filled after its first eat attempt and plays animation
            // 1; UpdateActionsCounter ignores it from then on.
            if (_fillableType)
            {
                _filled = true;
                StartAnim(1);
            }

            // Reported after every eat attempt that passed the State check, whether or not a bird
            // was converted.
            Singleton<GameEventManager>.Instance.ReportZombieAction(this);
        }
        protected override void OnDisable()
        {
            // All event handlers are detached when the zombie is disabled, unless the event
            // manager no longer exists.
            if (!Singleton<GameEventManager>.Exist)
                return;
            Singleton<GameEventManager>.Instance.LevelProceedAction -= ResumeZombie;
            Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateActionsCounter;
            Singleton<GameEventManager>.Instance.GameBoardMoveComplete -= CheckZombieActive;
            Singleton<GameEventManager>.Instance.LevelContinueAction -= SuspendZombie;
            Singleton<GameEventManager>.Instance.LevelReadyAction -= SetListeners;
            base.OnDisable();
        }
    }
}
