/*
 * Drives a board element's animations and its modifier overlays (cloud, chain link or lock,
 * sarcophagus, drop). Animation requests go through StartAnim or StartAnimWithDelay to the
 * animator. The animator's play and complete callbacks, hooked in InitAnimator, update the destroy
 * flags and flush the waiters queued in _waitCallback. Modifier changes go through
 * SetModifierStateWithDelay, ResetModifiers and AnimChangeModif: each hands a completion callback
 * to the component and reports back through the single _stateChangedStored slot. Those callbacks
 * are only hooked by Init, so Init has to run before animations are expected to report completion.
 * Once a fast-destroy animation has played, the base validation refuses new animations until Reset
 * clears the flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using BubbleBirds5.Model.Game;
using UnityEngine;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Represents a base class for all animated game elements
    /// </summary>
    public class GameElementAnimated : GameElementBase
    {
        /// <summary>
        /// A queued listener for an animation completion. typeAnim -1 matches any animation and any
        /// other value matches only that exact type. Either way the entry is dropped after one
        /// dispatch.
        /// </summary>
        public class DataWaitCallback
        {
            public int typeAnim = -1;
            public Action<int, object> callback;
            public object data;
        }

        /// <summary>
        /// Animation types the chain processor starts, as ints for StartAnim; each element's
        /// animator reads them as its own animation enum.
        /// </summary>
        public const int DESTROY_ANIMATION = (int)AnimSubTypeDefault.match;
        /// <summary>
        /// Several names share one value: DESTROY_ANIMATION, RAINBOW_DESTROY and MEDIC_DESTROY are
        /// all match, and STRIKE_DESTROY and RAINBOW_EXPLOSION are both blowUp. The last three
        /// names use the boss animator's enum instead of the default one.
        /// </summary>
        public const int STRIKE_DESTROY = (int)AnimSubTypeDefault.blowUp;
        public const int RAINBOW_DESTROY = (int)AnimSubTypeDefault.match;
        public const int RAINBOW_EXPLOSION = (int)AnimSubTypeDefault.blowUp;
        public const int TORNADO_EXPLOSION = (int)AnimSubTypeDefault.update;
        public const int MEDIC_DESTROY = (int)AnimSubTypeDefault.match;
        public const int ANIMAL_DROP = (int)AnimSubTypeDefault.drop;
        public const int X7_DESTROY = (int)BossAnimator.StateBossAnim.hit;
        public const int BOSS_DESTROY = (int)BossAnimator.StateBossAnim.death;
        public const int BOSS_DROP = (int)BossAnimator.StateBossAnim.drop;

        public IAnimator Animator
        {
            get { return _animatorComponent; }
        }

        public GameObject SpriteContainer
        {
            get { return _elementSpriteContainer; }
        }

        /// <summary>
        /// Set by OnPlayAnim once a fast-destroy animation starts, and cleared only by Reset. While
        /// it is true, the base IsValidatePlayAnim rejects every new animation.
        /// </summary>
        public bool IsStartDestroyedAnim
        {
            get { return _isStartDestroyedAnim; }
        }

        /// <summary>
        /// Set by OnCompleteAnim when a fast-destroy animation finishes. Together with
        /// IsStartDestroyedAnim, it decides whether StartNoValidAnimation answers at once or queues
        /// the callback.
        /// </summary>
        public bool IsEndDestroyAnim
        {
            get { return _isEndDestroyedAnim; }
        }

        /// <summary>
        /// Tells which enum family (common, zombie or boss) the animator uses, so int animation
        /// types can be mapped back in PlayFastDestroyAnim and IsFastDestroyAnim.
        /// </summary>
        public AnimSourceType IsCustomTypeAnim
        {
            get { return _animatorComponent.SourceTypeAnim; }
        }

        [SerializeField]
        private GameObject _elementSpriteContainer;

        [SerializeField]
        private AnimatorBase _animatorComponent;
        [SerializeField]
        private CloudComponent _cloudComponent;

        [SerializeField]
        private global::Game.GameElements.GameElement.ChainComponent _chainComponent;
        [SerializeField]
        private global::Game.GameElements.GameElement.Components.SarcophagusComponent _sarcophagusComponent;
		[SerializeField]
		private DropComponent _dropComponent;
        

        private List<DataWaitCallback> _waitCallback = new List<DataWaitCallback>();

        private Action<GameElementBase> _storedCloudAppliedCallback;
        private bool _isStartDestroyedAnim = false;
        private bool _isEndDestroyedAnim = false;
        private Coroutine _crtAnimWithDelay;
        private Coroutine _crtModifWithDelay;
        private Action _callbackModif;
        /// <summary>
        /// Single pending modifier-change callback. OnEndAnimModif invokes and then clears it, so
        /// each stored callback fires at most once; SetModifierStateWithDelay overwrites any
        /// earlier one.
        /// </summary>
        private Action<GameElementBase> _stateChangedStored;
        /// <summary>
        /// Holds the finish step of a StartAnimWithDelay coroutine during its wait. If the element
        /// is disabled mid-delay, OnDisable can then still flush the waiters and run the caller's
        /// callback.
        /// </summary>
        private Action _animCallbackStored;

        /// <summary>
        /// On disable, pending modifier and delayed-animation callbacks are completed instead of
        /// being dropped. The stored animation callback is cleared before it is called, so a nested
        /// disable cannot run it twice.
        /// </summary>
        protected virtual void OnDisable()
        {
            StopCoroutine("StartAnimWithDelayCoroutine");
            StopCoroutine("AnimChangeModifWithDelayCoroutine");
            OnEndAnimModif(this);

            if (_animCallbackStored != null)
            {
                var storedCallback = _animCallbackStored;
                _animCallbackStored = null;
                storedCallback();
            }

            if (_animatorComponent != null)
            {
                _animatorComponent.ForceCompletedPrevAnim();
            }
        }

        /// <summary>
        /// The modifiers dictionary decides which overlays start Active. A null dictionary leaves
        /// chain and sarcophagus unregistered and the cloud Disabled. Base initialization runs only
        /// when elementCenter is non-null, but the animator is set up in both cases.
        /// </summary>
        public override void Init(GameBoardPoint elementCenter, ElementType type, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            if (elementCenter != null)
            {
                base.Init(elementCenter, type, modifiers);
            }

            // Every element that has a drop component registers it, always starting Disabled, and
            // gives it a back reference to this element.
            if (_dropComponent != null)
		    {
			    AddModifier(GameComponentType.Drop, _dropComponent);
			    _dropComponent.Init(GameComponentType.Drop, GameComponentState.Disabled, null);
			    _dropComponent.SetBirdReference(this);
		    }
		
		    // One chain component serves both kinds, and ChainLink wins: when both keys are
		    // present, only ChainLink is registered.
		    if (_chainComponent != null && modifiers != null)
		    {
			    if (modifiers.ContainsKey(GameComponentType.ChainLink))
			    {
                    AddModifier(GameComponentType.ChainLink, _chainComponent);
				    _chainComponent.Init(GameComponentType.ChainLink, GameComponentState.Active, modifiers[GameComponentType.ChainLink]);
			    }
			    else if (modifiers.ContainsKey(GameComponentType.ChainLock))
			    {
                    AddModifier(GameComponentType.ChainLock, _chainComponent);
				    _chainComponent.Init(GameComponentType.ChainLock, GameComponentState.Active, modifiers[GameComponentType.ChainLock]);
			    }
		    }
		
		    if (_sarcophagusComponent != null && modifiers != null && modifiers.ContainsKey(GameComponentType.Sarcophagus))
		    {
                AddModifier(GameComponentType.Sarcophagus, _sarcophagusComponent);
			    _sarcophagusComponent.Init(GameComponentType.Sarcophagus, GameComponentState.Active, modifiers[GameComponentType.Sarcophagus]);
		    }
		
		    // The cloud is registered only when Center is set, and it is registered even when it
		    // starts Disabled.
		    if (_cloudComponent != null && Center != null)
		    {
                AddModifier(GameComponentType.Cloud, _cloudComponent);
			
			    // When the cloud reports true, the sprite container is hidden. The chain sprite is
			    // hidden too when a chain, lock or sarcophagus modifier is Active. When it reports
			    // false, both are shown again.
			    _cloudComponent.SetStateChangeCallback(res =>
			    {
				    if (SpriteContainer != null)
				    {
					    SpriteContainer.SetActive(!res);
				    }
				
				    if (_chainComponent != null)
				    {
					    if (GetModifierState(GameComponentType.ChainLink) == GameComponentState.Active ||
					        GetModifierState(GameComponentType.ChainLock) == GameComponentState.Active ||
					        GetModifierState(GameComponentType.Sarcophagus) == GameComponentState.Active)
					    {
						    _chainComponent.SetSpriteVisibility(!res);
					    }
				    }
			    });

			    // Cloud is Active when the Cloud key is present, and Disabled when no modifiers are
			    // given or the key is absent.
			    _cloudComponent.Init(GameComponentType.Cloud, modifiers != null && modifiers.ContainsKey(GameComponentType.Cloud) ? GameComponentState.Active : GameComponentState.Disabled, null);
		    }
		
		    InitAnimator(_animatorComponent);
        }

        /// <summary>
        /// Public registration always uses typeAnim -1, so the callback fires on the next
        /// completion of any animation. A delegate that is already queued is not added twice.
        /// </summary>
        public void WaitAnimCompleted(Action<int, object> callback)
        {
            if (callback == null)
            {
                return;
            }

            var containsValue = _waitCallback.Find(val => val.callback == callback);

            if (containsValue == null)
            {
                _waitCallback.Add(new DataWaitCallback() { callback = callback });
            }
        }

        /// <summary>
        /// Drops every queued waiter without calling it.
        /// </summary>
        public void ClearWaitCallbacks()
        {
            _waitCallback.Clear();
        }

        /// <summary>
        /// Replaces any earlier pending callback in _stateChangedStored. If the modifier is already
        /// in the wanted state, or the object is inactive and cannot run a coroutine, the stored
        /// callback fires at once. Otherwise the change runs after timer seconds through
        /// AnimChangeModif, which installs OnEndAnimModif as the component's completion callback in
        /// place of the onEndAnim set here.
        /// </summary>
        public void SetModifierStateWithDelay(float timer, GameComponentType componentType, GameComponentState state, Action<GameElementBase> stateChanged)
        {
            _stateChangedStored = stateChanged;

            var onEndAnim = new Action(() =>
            {
                if (stateChanged != null)
                {
                    stateChanged.Invoke(this);
                }
            });

            if (componentType == GameComponentType.Cloud && _cloudComponent != null)
            {
                _cloudComponent.SetStateChangeCompleteCallback(onEndAnim);
            }
            else if (componentType == GameComponentType.ChainLink || componentType == GameComponentType.ChainLock)
            {
                if (_chainComponent != null)
                {
                    _chainComponent.SetStateChangeCompleteCallback(onEndAnim);
                }
            }
            else if (componentType == GameComponentType.Sarcophagus && _sarcophagusComponent != null)
            {
                _sarcophagusComponent.SetStateChangeCompleteCallback(onEndAnim);
            }

            if (GetModifierState(componentType) == state || !gameObject.activeInHierarchy)
            {
                OnEndAnimModif(this);
            }
            else
            {
                StartCoroutine(AnimChangeModifWithDelayCoroutine(timer, componentType, state, OnEndAnimModif));
            }
        }

        /// <summary>
        /// Toggles the GameObjects of the four modifier components; their states are not changed
        /// here.
        /// </summary>
        public void SetActiveAllComponent(bool val)
        {
            if (_cloudComponent != null)
            {
                _cloudComponent.gameObject.SetActive(val);
            }

            if (_chainComponent != null)
            {
                _chainComponent.gameObject.SetActive(val);
            }

            if (_dropComponent != null)
            {
                _dropComponent.gameObject.SetActive(val);
            }
            
             if (_sarcophagusComponent != null)
            {
                _sarcophagusComponent.gameObject.SetActive(val);
            }
        }

        /// <summary>
        /// Calls the pending modifier callback once, then clears the slot. A callback stored from
        /// inside that call is cleared as well.
        /// </summary>
        private void OnEndAnimModif(GameElementBase gameElement)
        {
            if (_stateChangedStored != null)
            {
                _stateChangedStored(this);
                _stateChangedStored = null;
            }
        }

        /// <summary>
        /// Strips all modifiers at once. With nothing Active, or on an inactive object, the
        /// callback runs right away. Otherwise an already pending callback is kept in preference to
        /// the new one and all four states are set Disabled. Only the cloud is then sent through
        /// AnimChangeModif, whose completion reports through OnEndAnimModif.
        /// </summary>
        private void ResetModifiers(Action<GameElementBase> stateChanged)
        {
            if (!gameObject.activeInHierarchy ||
                (GetModifierState(GameComponentType.Cloud) != GameComponentState.Active &&
                 GetModifierState(GameComponentType.ChainLink) != GameComponentState.Active &&
                 GetModifierState(GameComponentType.ChainLock) != GameComponentState.Active &&
                 GetModifierState(GameComponentType.Sarcophagus) != GameComponentState.Active))
            {
                if (stateChanged != null)
                {
                    stateChanged(this);
                }
                return;
            }

            if (_stateChangedStored == null)
            {
                _stateChangedStored = stateChanged;
            }

            LockElementType();
            SetModifiersState(new GameComponentType[]
            {
                GameComponentType.ChainLink,
                GameComponentType.ChainLock,
                GameComponentType.Sarcophagus,
                GameComponentType.Cloud
            }, GameComponentState.Disabled);
            AnimChangeModif(GameComponentType.Cloud, GameComponentState.Disabled, OnEndAnimModif);
        }

        /// <summary>
        /// An inactive object cannot run a coroutine, so the waiters are flushed with typeAnim and
        /// the callback is called with data at once, with no animation. Otherwise the WaitAnimStart
        /// and OnPreStartAnim hooks run right away, before the delay, with withDelay true.
        /// </summary>
        public void StartAnimWithDelay(float timer, int typeAnim, System.Object data = null, Action<object> callback = null)
        {
            if (!gameObject.activeInHierarchy)
            {
                SendAllSaveCallbackAnim(typeAnim, data);

                if (callback != null)
                {
                    callback(data);
                }

                return;
            }

            WaitAnimStart(typeAnim, data);

            OnPreStartAnim(typeAnim, true);

            StartCoroutine(StartAnimWithDelayCoroutine(timer, typeAnim, data, callback));
        }

        /// <summary>
        /// Plays typeAnim now and queues the caller's callback under typeAnim, or under -1 if
        /// destruction has started. The callback is wrapped in a fresh lambda, so the duplicate
        /// check never merges two calls. The waiter is added after the previous animation is
        /// force-completed, so a completion reported by that call cannot reach it. Example:
        /// StartAnim(DESTROY_ANIMATION, d, cb) queues cb under match, and when OnCompleteAnim
        /// reports match, cb receives the data of that completion.
        /// </summary>
        public void StartAnim(int typeAnim, object data = null, Action<object> callback = null)
        {
            if (_animatorComponent != null && IsValidatePlayAnim(typeAnim, data))
            {
                _animatorComponent.ForceCompletedPrevAnim();

                if (callback != null)
                {
                    WaitAnimCompleted(_isStartDestroyedAnim ? -1 : typeAnim, (int typeAnimVal, object dataVal) =>
                    {
                        callback(dataVal);
                    }, data);
                }

                OnPreStartAnim(typeAnim);

                OnInitStartedAnim(typeAnim, data);
            }
            else
            {
                // Rejected requests go to StartNoValidAnimation, which answers, queues or drops
                // the callback depending on the destroy flags.
                StartNoValidAnimation(typeAnim, data, callback);
            }
        }

        public virtual void StopAnim()
        {
            if (_animatorComponent != null)
            {
                _animatorComponent.StopAnimation();
            }
        }

        public void ReInitAnimator(object data = null)
        {
            _animatorComponent.ReInit(data);
        }

        /// <summary>
        /// Base rule: everything is allowed until a fast-destroy animation has started. StartAnim
        /// and both delay coroutines consult this, and subclasses can override it.
        /// </summary>
        public virtual bool IsValidatePlayAnim(int typeAnim, object data = null)
        {
            if (IsStartDestroyedAnim)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the modifiers first, without a callback. It then plays the fastDestroy entry of
        /// the animator's enum family; an unlisted family plays nothing.
        /// </summary>
        public void PlayFastDestroyAnim(object data = null)
        {
            ResetModifiers(null);

            switch (IsCustomTypeAnim)
            {
                case AnimSourceType.common:
                    StartAnim((int)AnimSubTypeDefault.fastDestroy, data);
                    break;
                case AnimSourceType.zombie:
                    StartAnim((int)BirdZombieAnimator.AnimTypeZombie.fastDestroy, data);
                    break;
                case AnimSourceType.boss:
                    StartAnim((int)BossAnimator.StateBossAnim.fastDestroy);
                    break;
                default: break;
            }
        }


        /// <summary>
        /// Returns the element to a reusable state. Component objects are switched on, all
        /// modifiers set Disabled and the destroy flags cleared, so animations are accepted again.
        /// The animator is stopped and the sprites are shown; base.Reset runs last.
        /// </summary>
        public override void Reset()
        {
            SetActiveAllComponent(true);
            SetModifiersState(new[] { GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud, GameComponentType.Sarcophagus }, GameComponentState.Disabled);

            _isStartDestroyedAnim = false;
            _isEndDestroyedAnim = false;

            if (_animatorComponent != null)
            {
                _animatorComponent.StopAnimation();
            }

            _elementSpriteContainer.SetActive(true);
            base.Reset();
        }

        /// <summary>
        /// Falls back first to an AnimatorBase on the same GameObject, then to a newly added
        /// DefaultAnimator with a warning, so the field is non-null afterwards. The four callbacks
        /// hooked here are what update the destroy flags and flush the waiters.
        /// </summary>
        protected void InitAnimator(IAnimator anim)
        {
            if (_animatorComponent == null)
            {
                _animatorComponent = gameObject.GetComponent<AnimatorBase>();
            }

            if (_animatorComponent == null)
            {
                _animatorComponent = gameObject.AddComponent<DefaultAnimator>();
                Debug.LogWarning("GameElementAnimated init called, but ElementAnimator is not set!");
            }

            OnInitAnimator(_animatorComponent, null);

            _animatorComponent.SetPlayCallback(OnPlayAnim);
            _animatorComponent.SetStopCallback(OnStopAnim);
            _animatorComponent.SetCompleteCallback(OnCompleteAnim);
            _animatorComponent.SetCustomCallback(OnCustomAnim);
        }

        /// <summary>
        /// Last step of StartAnim, reached only after validation and waiter registration.
        /// </summary>
        protected virtual void OnInitStartedAnim(int typeAnim, object data = null)
        {
            _animatorComponent.StartAnimation(typeAnim, data);
        }

        /// <summary>
        /// Hook run only by StartAnimWithDelay, before its delay starts.
        /// </summary>
        protected virtual void WaitAnimStart(int typeAnim, object data)
        {

        }

        protected virtual void OnInitAnimator(IAnimator anim, object data)
        {
            anim.OnInitAnimator(data);
        }

        /// <summary>
        /// The flag only ever goes from false to true here; it stays set until Reset.
        /// </summary>
        protected virtual void OnPlayAnim(int typeAnim, object data)
        {
            _isStartDestroyedAnim = _isStartDestroyedAnim || IsFastDestroyAnim(typeAnim);
        }

        protected virtual void OnStopAnim(int typeAnim, object data)
        {
        }

        /// <summary>
        /// Every completion flushes the whole waiter queue. For example, completing match calls the
        /// waiters queued under match or -1 and discards those queued under any other type.
        /// </summary>
        protected virtual void OnCompleteAnim(int typeAnim, object data)
        {
            _isEndDestroyedAnim = _isEndDestroyedAnim || IsFastDestroyAnim(typeAnim);

            SendAllSaveCallbackAnim(typeAnim, data);
        }

        protected virtual void OnCustomAnim(int typeAnim, object data)
        {
        }

        /// <summary>
        /// Each component holds one completion callback, so setting it here replaces any earlier
        /// one. An unlisted type, or a missing component, completes at once.
        /// </summary>
        protected virtual void AnimChangeModif(GameComponentType componentType, GameComponentState state, Action<GameElementBase> stateChanged)
        {
            var onEndAnim = new Action(() =>
            {
                if (stateChanged != null)
                {
                    stateChanged(this);
                }
            });

            if (componentType == GameComponentType.Cloud && _cloudComponent != null)
            {
                _cloudComponent.SetStateChangeCompleteCallback(onEndAnim);
                _cloudComponent.ChangeState(state);
            }
            else if (componentType == GameComponentType.ChainLink || componentType == GameComponentType.ChainLock)
            {
                if (_chainComponent != null)
                {
                    _chainComponent.SetStateChangeCompleteCallback(onEndAnim);
                    _chainComponent.ChangeState(state);
                }
            }
            else if (componentType == GameComponentType.Sarcophagus && _sarcophagusComponent != null)
            {
                _sarcophagusComponent.SetStateChangeCompleteCallback(onEndAnim);
                _sarcophagusComponent.ChangeState(state);
            }
            else
            {
                onEndAnim();
            }
        }

        /// <summary>
        /// Called from StartAnim with withDelay false and from StartAnimWithDelay before the wait
        /// with withDelay true. A delayed animation that is still valid therefore reaches this hook
        /// twice.
        /// </summary>
        protected virtual void OnPreStartAnim(int typeAnim, bool withDelay = false)
        {
        }

        /// <summary>
        /// During the wait, _animCallbackStored holds the finish step for OnDisable. If the
        /// animation is already invalid, the wait is skipped and StartAnim goes straight to its
        /// rejection path. The stored step is cleared before StartAnim, so it cannot run in
        /// addition to the normal completion.
        /// </summary>
        private IEnumerator StartAnimWithDelayCoroutine(float timer, int typeAnim, System.Object data = null, Action<object> callback = null)
        {
            _animCallbackStored = new Action(() =>
            {
                SendAllSaveCallbackAnim(typeAnim, data);

                if (callback != null)
                {
                    callback(data);
                }
            });

            if (IsValidatePlayAnim(typeAnim, data))
            {
                yield return new WaitForSeconds(timer);
            }

            _animCallbackStored = null;

            StartAnim(typeAnim, data, callback);
        }

        /// <summary>
        /// The wait is skipped when the current animation is no longer valid, for example once
        /// destruction has started, so the modifier changes at once.
        /// </summary>
        private IEnumerator AnimChangeModifWithDelayCoroutine(float timer, GameComponentType componentType, GameComponentState state, Action<GameElementBase> stateChanged)
        {
            if (IsValidatePlayAnim(_animatorComponent.CurrentAnimation))
            {
                yield return new WaitForSeconds(timer);
            }

            AnimChangeModif(componentType, state, stateChanged);
        }

        /// <summary>
        /// Copies and clears the queue before calling anything, so waiters added by a callback wait
        /// for the next completion instead of being run or erased now. Every waiter is removed
        /// after this single pass, whether or not its type matched.
        /// </summary>
        private void SendAllSaveCallbackAnim(int typeAnim, object data)
        {
            var waiters = new List<DataWaitCallback>(_waitCallback);
            _waitCallback.Clear();

            if (waiters.Count > 0)
            {
                for (int i = 0; i < waiters.Count; i++)
                {
                    var obj = waiters[i];

                    // Skips waiters whose delegate Target reports Equals(null), as a destroyed
                    // Unity object does.
                    if (obj.callback != null && !obj.callback.Target.Equals(null))
                    {
                        if (obj.typeAnim < 0)
                        {
                            obj.callback(typeAnim, data);
                        }
                        else if (obj.typeAnim == typeAnim)
                        {
                            obj.callback(typeAnim, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Answers a rejected request from the destroy flags. If destruction has finished, the
        /// completion is replayed and the callback runs at once. If it is still running, the
        /// callback is queued for the next completion of any type, with OnCompleteAnim replayed
        /// first. When no destruction has started, nothing is called.
        /// </summary>
        private void StartNoValidAnimation(int typeAnim, object data = null, Action<object> callback = null)
        {
            if (IsStartDestroyedAnim)
            {
                if (IsEndDestroyAnim)
                {
                    OnCompleteAnim(typeAnim, data);

                    SendAllSaveCallbackAnim(typeAnim, data);

                    if (callback != null)
                    {
                        callback(data);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        WaitAnimCompleted(_isStartDestroyedAnim ? -1 : typeAnim, (int typeAnimVal, object dataVal) =>
                        {
                            OnCompleteAnim(typeAnimVal, dataVal);

                            callback(dataVal);
                        }, data);
                    }
                }
            }
        }

        /// <summary>
        /// Keys the waiter to typeAnim and keeps data. Duplicates are detected by delegate equality
        /// only, so the first registration's type and data stay.
        /// </summary>
        private void WaitAnimCompleted(int typeAnim, Action<int, object> callback, object data = null)
        {
            if (callback == null)
            {
                return;
            }

            DataWaitCallback containsValue = _waitCallback.Find(val => val.callback == callback);

            if (containsValue == null)
            {
                _waitCallback.Add(new DataWaitCallback() {
                    typeAnim = typeAnim,
                    callback = callback,
                    data = data });
            }
        }

        private void StateChangedCallback()
        {
            if (_storedCloudAppliedCallback != null)
            {
                _storedCloudAppliedCallback(this);
            }
        }

        /// <summary>
        /// Converts the int through the animator's own enum family and compares it against that
        /// family's fastDestroy. An unlisted family never counts.
        /// </summary>
        private bool IsFastDestroyAnim(int typeAnim)
        {
            switch (IsCustomTypeAnim)
            {
                case AnimSourceType.common:
                    if ((AnimSubTypeDefault)AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim) == AnimSubTypeDefault.fastDestroy)
                    {
                        return true;
                    }
                    break;
                case AnimSourceType.zombie:
                    if ((BirdZombieAnimator.AnimTypeZombie)AnimatorBase.ConvertType<BirdZombieAnimator.AnimTypeZombie>(typeAnim) == BirdZombieAnimator.AnimTypeZombie.fastDestroy)
                    {
                        return true;
                    }
                    break;
                case AnimSourceType.boss:
                    if ((BossAnimator.StateBossAnim)AnimatorBase.ConvertType<BossAnimator.StateBossAnim>(typeAnim) == BossAnimator.StateBossAnim.fastDestroy)
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }

            return false;
        }
    }
}
