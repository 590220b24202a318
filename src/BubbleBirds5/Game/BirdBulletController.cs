/*
 * Drives the single bird projectile. It parks the bird off-screen, launches it with an impulse
 * along the aim angle, and turns physics triggers into board hits. An accepted board click locks
 * the bullet and reports a launch request. Launch then resets per-shot state, picks collider mode
 * and sprite rotation by bullet type, and starts a per-frame bounds check. Triggers entered in one
 * frame pause the body and are processed in order at frame end: walls and rotate-level ceilings
 * bounce it, fire bullets destroy what they pass, and other bullets settle on the nearest free
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Level;
using DG.Tweening;
using Game.GameElements.GameComponent;
using Game.GameObjects;
using UnityEngine;
using Object = UnityEngine.Object;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class BirdBulletController : Singleton<BirdBulletController>
    {
        /// <summary>
        /// Bullet element component fetched by InitBullet; null until BoostsApplied fires or a test
        /// launch runs InitBullet.
        /// </summary>
        public GameElementBullet LastShootBullet
        {
            get { return _gameElementScript; }
        }
        
        /// <summary>
        /// Child object whose local rotation is set per bullet type on each launch.
        /// </summary>
        [SerializeField] private GameObject _staticSpritesObject;
        private GameElementBullet _gameElementScript;
        /// <summary>
        /// Set by an accepted click and cleared by LevelProceed or restart completion;
        /// CheckBulletPosition keeps looping while it is true.
        /// </summary>
        private bool _bulletLocked;
        /// <summary>
        /// Board cell the shot hit; a row of -1 marks a ceiling hit in a column.
        /// </summary>
        private GameBoardPoint _hitElementCenter;
        /// <summary>
        /// Free grid point the bullet settles on; StopBullet snaps to it and ResetBullet clears it.
        /// </summary>
        private GameBoardPoint _bulletPoint;
        /// <summary>
        /// Velocity saved while the body is paused; restored on resume and mirrored on wall or
        /// ceiling bounces.
        /// </summary>
        private Vector2 _bulletVelocity;
        private bool _pauseOn;
        /// <summary>
        /// Compared by name, so a second trigger from an object with the same name is skipped.
        /// </summary>
        private GameObject _lastTriggeredObject;
        /// <summary>
        /// Aim-line bend points copied at launch; TryUpdatePosition snaps to them on bounces.
        /// </summary>
        private Vector3[] _sightPivots;
        private int _currentPivot;
        private Rigidbody2D _bulletRigidBody;
        /// <summary>
        /// Objects entered since the last batch, drained front to back by StartProcessCollision.
        /// </summary>
        private List<GameObject> _triggeredObjects;
        private bool _stopProcessCollision;
        private bool _testLaunch;
        private bool _boundsCalculated;
        private int _sideBound;
        private int _bottomBound;
        private int _pointOutOffScreen;
        /// <summary>
        /// Makes TopHit and StopAndReport report at most one hit per launch; cleared in Launch.
        /// </summary>
        private bool _hitReported;


        private bool BulletLocked
        {
            get { return _bulletLocked; }
            set { _bulletLocked = value; }
        }

        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;


        public override void Init()
        {
            // The logger is fetched first so every later step can log through it.
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            
            base.Init();

            // InitBullet removes itself from BoostsAppliedAction, so it runs once per
            // subscription.
            GameEventManager.Instance.BoostsAppliedAction += InitBullet;
            GameEventManager.Instance.LevelProceedAction += ReleaseBulletLock;
            GameEventManager.Instance.LevelCompleteAction += RemoveListeners;
            GameEventManager.Instance.LevelLoseAction += RemoveListeners;
            GameEventManager.Instance.LevelRestartInitAction += RemoveListeners;
            GameEventManager.Instance.LevelRestartCompleteAction += ReAddListeners;

            _bulletRigidBody = GetComponent<Rigidbody2D>();
            // The collider stays off until a launch, so the parked bullet can't trigger anything.
            GetComponent<Collider2D>().enabled = false;
            // Parking spot three screen widths to the right; with a width of 720 the bullet sits
            // at x 2160.
            _pointOutOffScreen = GameUtils.Instance.GetScreenWidth() * 3;
            gameObject.transform.localPosition = new Vector3(_pointOutOffScreen,
                0, 0);
            _triggeredObjects = new List<GameObject>();
        }


        public void Launch(Vector3 startPosition, float startAngle, List<Vector3> sightPivots, bool testLaunch = false)
        {
            // Bounds need a non-zero screen width; while it reads 0 they stay unset and are
            // retried on the next launch.
            if (!_boundsCalculated)
            {
                CalculateBounds();
            }

            _testLaunch = testLaunch;
            _logger.LogFormat(this, "Launch {0}", Singleton<GameNestController>.Instance.GetBird(0).CurrentBulletType);

            _stopProcessCollision = false;

            // The last pivot is dropped, and the caller's list loses it too because RemoveAt runs
            // on that list. With 4 pivots, _sightPivots gets the first 3.
            if (sightPivots.Count > 0)
            {
                _sightPivots = new Vector3[sightPivots.Count - 1];
                sightPivots.RemoveAt(sightPivots.Count - 1);
                sightPivots.CopyTo(_sightPivots);
            }
            else
            {
                _sightPivots = new Vector3[0];
            }

            _currentPivot = 0;
            _hitElementCenter = null;
            _lastTriggeredObject = null;
            _pauseOn = false;

            if (_triggeredObjects.Count > 0)
            {
                _triggeredObjects.Clear();
            }

            // A test launch can come before BoostsApplied, so the bullet component is created here
            // in that case.
            if (_testLaunch && _gameElementScript == null)
            {
                InitBullet();
            }

            _gameElementScript.SetBullet(Singleton<GameNestController>.Instance.GetBird(0).CurrentBulletType);
            // Fire bullets use a trigger collider, so they pass through elements instead of
            // bouncing off them.
            GetComponent<Collider2D>().isTrigger =
                _gameElementScript.CurrentBulletType == BulletType.TypeFire ? true : false;

            // Sprite angle per type: fire 45, bomb -135, rainbow 312, any other type 0.
            var staticSpritesRotationAngle = 0f;
            if (_gameElementScript.CurrentBulletType == BulletType.TypeFire)
            {
                staticSpritesRotationAngle = 45f;
            }
            else if (_gameElementScript.CurrentBulletType == BulletType.TypeBomb)
            {
                staticSpritesRotationAngle = -135f;
            }
            else if (_gameElementScript.CurrentBulletType == BulletType.TypeRainbow)
            {
                staticSpritesRotationAngle = 312;
            }

            // Local positions are zeroed before the world start position is set, so the element
            // sprite sits exactly at the bullet origin.
            gameObject.transform.localPosition = Vector3.zero;
            _gameElementScript.gameObject.transform.localPosition = Vector3.zero;
            _staticSpritesObject.transform.localRotation = Quaternion.Euler(0, 0,
                staticSpritesRotationAngle);
            transform.position = startPosition;
            transform.localRotation = Quaternion.Euler(0, 0, startAngle);

            _gameElementScript.gameObject.SetActive(true);
            GetComponent<Collider2D>().enabled = true;

            _hitReported = false;
            // The body must be non-kinematic before AddForce, because Unity kinematic bodies
            // ignore forces.
            _bulletRigidBody.isKinematic = false;
            // The sprite points up at angle 0, so 90 degrees is added. For startAngle 0 the
            // direction is (cos 90, sin 90) = (0, 1), straight up; for 90 it is (-1, 0).
            _bulletRigidBody.AddForce(GameUtils.Instance.GetBirdSpeed() *
                                     new Vector2(Mathf.Cos(Mathf.Deg2Rad * (startAngle + 90)),
                                         Mathf.Sin(Mathf.Deg2Rad * (startAngle + 90))), ForceMode2D.Impulse);
            // Both animation flags are true only for fire and bomb bullets.
            _gameElementScript.PlayBulletAnimation(
                _gameElementScript.CurrentBulletType == BulletType.TypeFire ||
                _gameElementScript.CurrentBulletType == BulletType.TypeBomb,
                _gameElementScript.CurrentBulletType == BulletType.TypeFire ||
                _gameElementScript.CurrentBulletType == BulletType.TypeBomb);

            GameEventManager.Instance.ReportBirdLaunch(_gameElementScript.CurrentBulletType);

            // Only type names containing "Type" (TypeFire, TypeBomb, TypeRainbow) report a powerup
            // start; Red does not.
            if (_gameElementScript.CurrentBulletType.ToString().Contains("Type"))
            {
                GameEventManager.Instance.ReportPowerupStart(_gameElementScript.CurrentBulletType);
            }
            
            GEvents.Report(new LaunchBird() {type = _gameElementScript.CurrentBulletType});

            // Started by name so that ResetBullet can stop it with
            // StopCoroutine("CheckBulletPosition").
            StartCoroutine("CheckBulletPosition");
        }

        public BulletType CurrentBulletType()
        {
            return _gameElementScript.CurrentBulletType;
        }


        /// <summary>
        /// Queues each new trigger. The first one in a batch pauses the body and schedules
        /// end-of-frame processing.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D collidedObject)
        {
            // Falls back to the parent element, so a child collider is queued as its owning
            // element's object.
            var comp = collidedObject.GetComponent<GameElementBase>() ??
                       collidedObject.GetComponentInParent<GameElementBase>();
            if (_triggeredObjects.Contains(collidedObject.gameObject) ||
                (_lastTriggeredObject != null && _lastTriggeredObject.name.Equals(collidedObject.name)))
            {
                return;
            }

            _triggeredObjects.Add(comp == null
                ? collidedObject.gameObject
                : comp.gameObject);

            // Later triggers in the same paused batch are only queued, since the coroutine already
            // started will drain them.
            if (!_pauseOn)
            {
                PauseBullet(true);
                if (isActiveAndEnabled)
                {
                    StartCoroutine(StartProcessCollision());
                }
                else
                {
                    // A disabled component can't start coroutines, so the queue is dropped instead
                    // of keeping entries that nothing drains.
                    if (_triggeredObjects.Count > 0)
                    {
                        _triggeredObjects.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Ends a shot: schedules a match step update for powerup bullets, stops physics and the
        /// bounds check, and parks the bullet off-screen.
        /// </summary>
        public void ResetBullet()
        {
            if (_gameElementScript.CurrentBulletType == BulletType.TypeFire ||
                _gameElementScript.CurrentBulletType == BulletType.TypeRainbow ||
                _gameElementScript.CurrentBulletType == BulletType.TypeBomb)
            {
                Singleton<ScoreManager>.Instance.ScheduleMatchStepUpdate();
            }

            // StopBullet reads _bulletPoint to snap the bullet, so it must run before the field is
            // cleared below.
            StopBullet();
            StopCoroutine("CheckBulletPosition");
            gameObject.transform.localPosition = new Vector3(GameUtils.Instance.GetScreenWidth() * 3,
                0, 0);
            _bulletPoint = null;
            _pauseOn = false;
        }

        /// <summary>
        /// True from an accepted click until the lock is released, which can be after the bullet
        /// has stopped.
        /// </summary>
        public bool IsBirdLaunched()
        {
            return BulletLocked;
        }

        private void ReleaseBulletLock()
        {
            _logger.Log(this, "<color=teal>------------------------</color>");
            BulletLocked = false;
        }

        public Vector2 GetCurrentVelocity()
        {
            // A paused body reads zero velocity, so the saved pre-pause velocity is returned
            // instead.
            return _pauseOn ? _bulletVelocity : _bulletRigidBody.velocity;
        }

        public Vector2 GetStoredVelocity()
        {
            return _bulletVelocity;
        }

        public override void Dispose()
        {
            // Unsubscribes only while the event manager still exists.
            if (GameEventManager.Exist)
            {
                GameEventManager.Instance.LevelReadyAction -= InitBullet;
                GameEventManager.Instance.GameboardMouseLBUpUnfiltered -= CheckLaunchPossible;
                GameEventManager.Instance.LevelProceedAction -= ReleaseBulletLock;
                GameEventManager.Instance.LevelLoseAction -= RemoveListeners;
                GameEventManager.Instance.LevelCompleteAction -= RemoveListeners;
                GameEventManager.Instance.LevelRestartInitAction -= RemoveListeners;
                GameEventManager.Instance.LevelRestartCompleteAction -= ReAddListeners;
            }

            base.Dispose();
        }

        #region private

        /// <summary>
        /// One-shot setup: gets the element, parks it, and starts accepting board clicks and
        /// top-helper hits.
        /// </summary>
        private void InitBullet()
        {
            GameEventManager.Instance.BoostsAppliedAction -= InitBullet;
            _gameElementScript = gameObject.GetComponent<GameElementBullet>();
            _gameElementScript.Init(null, ElementType.BirdSimple, null);
            GetComponent<Collider2D>().enabled = false;
            gameObject.transform.localPosition = new Vector3(_pointOutOffScreen,
                0, 0);
            GetComponent<Collider2D>().enabled = true;
            GameEventManager.Instance.GameboardMouseLBUpUnfiltered += CheckLaunchPossible;
            GameEventManager.Instance.TopHelperHitAction += TopHelperHit;
        }

        /// <summary>
        /// On level complete, lose or restart start: clears the bullet type and stops reacting to
        /// board clicks.
        /// </summary>
        private void RemoveListeners()
        {
            _gameElementScript.SetBullet(BulletType.Undefined);
            GameEventManager.Instance.GameboardMouseLBUpUnfiltered -= CheckLaunchPossible;
        }

        /// <summary>
        /// On restart completion: accepts clicks again and unlocks, so a new shot is possible.
        /// </summary>
        private void ReAddListeners()
        {
            GameEventManager.Instance.GameboardMouseLBUpUnfiltered += CheckLaunchPossible;
            BulletLocked = false;
        }

        /// <summary>
        /// Waits until frame end so every trigger of the frame is queued. It then processes them in
        /// arrival order, and only the last call gets unpause true, so the body resumes once per
        /// batch.
        /// </summary>
        private IEnumerator StartProcessCollision()
        {
            yield return new WaitForEndOfFrame();
            while (_triggeredObjects.Count > 0 || _stopProcessCollision)
            {
                var collisionObject = _triggeredObjects[0];
                _triggeredObjects.RemoveAt(0);
                ProcessCollision(collisionObject, _triggeredObjects.Count == 0);
            }
        }

        /// <summary>
        /// Pausing saves the body velocity and zeroes it; resuming writes the saved velocity back.
        /// </summary>
        private void PauseBullet(bool enable, bool forseMode = false)
        {
            // Repeat calls do nothing unless forced. Forcing makes a resume write a velocity that
            // a bounce has just mirrored, even if the body already counts as unpaused.
            if (forseMode == false && _pauseOn == enable)
            {
                return;
            }

            if (enable == true)
            {
                _bulletVelocity = _bulletRigidBody.velocity;
                _bulletRigidBody.velocity = new Vector2(0, 0);
            }
            else
            {
                _bulletRigidBody.velocity = _bulletVelocity;
            }

            _pauseOn = enable;
        }

        /// <summary>
        /// Resolves one queued trigger: ignores it, bounces off walls, handles the ceiling, or
        /// finds the hit cell. Fire bullets then destroy and continue; other bullets settle and
        /// report.
        /// </summary>
        private void ProcessCollision(GameObject collidedObject, bool unpause)
        {
            // A kinematic body means the shot already ended; bottom-bound and helper objects cause
            // no hit here.
            if (_bulletRigidBody.isKinematic == true || collidedObject.CompareTag("BottomBound") ||
                collidedObject.CompareTag("BulletHelper"))
            {
                if (unpause == true)
                {
                    PauseBullet(false);
                }

                return;
            }

            if (_lastTriggeredObject != null && _lastTriggeredObject.name.Equals(collidedObject.name))
            {
                if (unpause == true)
                {
                    PauseBullet(false);
                }

                return;
            }

            _lastTriggeredObject = collidedObject;

            // Wall bounce: mirrors the angle and horizontal velocity. A z of 30 becomes -30, and a
            // velocity of (3, 5) becomes (-3, 5).
            if (collidedObject.CompareTag("Wall"))
            {
                _lastTriggeredObject = collidedObject;
                // May snap the bullet to the next aim pivot so it follows the previewed line.
                TryUpdatePosition();
                transform.localRotation = Quaternion.Euler(0, 0, -transform.eulerAngles.z);
                _bulletVelocity = new Vector2(_bulletVelocity.x * -1, _bulletVelocity.y);
                if (unpause == true)
                {
                    PauseBullet(false, true);
                }

                return;
            }


            var bulletIsFire = _gameElementScript.CurrentBulletType == BulletType.TypeFire;

            // Fire bullets end their pass at the ceiling and report a top hit without a cell.
            if (collidedObject.CompareTag("Ceiling"))
            {
                if (bulletIsFire == true)
                {
                    _hitElementCenter = null;
                    TopHit();
                    return;
                }
                // Rotate levels bounce off the ceiling: a z of 30 becomes 150, and a velocity of
                // (2, 5) becomes (2, -5).
                if (LevelController.Instance.CurrentLevel.Type == LevelType.Rotate)
                {
                    TryUpdatePosition();
                    transform.localRotation = Quaternion.Euler(0, 0, 180 - transform.eulerAngles.z);
                    _bulletVelocity = new Vector2(_bulletVelocity.x, _bulletVelocity.y * -1);
                    PauseBullet(false, true);
                    return;
                }

                var cellWidth = GameConsts.CellWidth;
                var minRowIndex = 0;
                var maxRowIndex = GameConsts.RowLength - 1;
                // Column from the screen-centred x. With a width of 640, a cell of 64 and x = -10:
                // floor(310 / 64) = 4.
                var cellIndex = Mathf.FloorToInt((transform.position.x + GameUtils.Instance.GetScreenWidth() / 2f) /
                                                 cellWidth);
                // Columns are clamped to the row range only when the level type's numeric value is
                // 0.
                if ((int)LevelController.Instance.CurrentLevel.Type == 0)
                {
                    if (cellIndex < 0)
                    {
                        cellIndex = minRowIndex;
                    }
                    else if (cellIndex > maxRowIndex)
                    {
                        cellIndex = maxRowIndex;
                    }
                }
                
                // Row -1 denotes the row above the board, attached at the computed column.
                _hitElementCenter = new GameBoardPoint(-1, cellIndex);
            }
            else if (collidedObject.CompareTag("ElementCollider"))
            {
                _hitElementCenter = collidedObject.GetComponent<GameElementCollider>().Center;
            }
            else
            {
                var comp = collidedObject.GetComponent<GameElementBase>();
                if (comp != null)
                {
                    _hitElementCenter = comp.Center;
                }
                else
                {
                    _logger.LogErrorFormat(this, "WTF?? collided {0}, {1}", collidedObject.name, collidedObject.tag);
                }
            }

            // Fire path: the bullet keeps flying, and each element it passes is handled in place.
            if (bulletIsFire == true)
            {
                try
                {
                    if (_hitElementCenter != null)
                    {
                        var hittedElement = GameUtils.Instance.GetElementByCoordinates(_hitElementCenter);
                        if (hittedElement != null)
                        {
                            // A bird nest stops the fire bullet like the ceiling does.
                            if (GameUtils.Instance.GetElementByCoordinates(_hitElementCenter).Type !=
                                ElementType.BirdNest)
                            {
                                var isBoss = GameUtils.Instance.GetElementByCoordinates(_hitElementCenter).Type ==
                                             ElementType.BossX7;
                                if (isBoss)
                                {
                                    // A boss stops the fire bullet. It settles on the nearest free
                                    // point, or the board is told to update the bird at the hit
                                    // cell when none is found.
                                    _bulletPoint =
                                        GameUtils.Instance.GetNearestPoint(transform.position, _hitElementCenter);
                                    if (_bulletPoint == null)
                                    {
                                        GameBoardManager.Instance.SetUpdateBird(_hitElementCenter);
                                    }
                                    TopHit();
                                }
                                else
                                {
                                    if (hittedElement is GameElementAnimated)
                                    {
                                        var comp = (GameElementAnimated) hittedElement;
                                        
                                        // A chained element gets an Unlock message stored on its
                                        // chain lock or link before it is destroyed.
                                        if (comp.GetModifierState(GameComponentType.ChainLock) ==
                                            GameComponentState.Active)
                                        {
                                            ((global::Game.GameElements.GameElement.ChainComponent)comp.GetModifier(GameComponentType.ChainLock))
                                                .StoredMessage =
                                                GameComponentMessage.Unlock;
                                        }
                                        else if (comp.GetModifierState(GameComponentType.ChainLink) ==
                                                 GameComponentState.Active)
                                        {
                                            ((global::Game.GameElements.GameElement.ChainComponent)comp.GetModifier(GameComponentType.ChainLink))
                                                .StoredMessage =
                                                GameComponentMessage.Unlock;
                                        }

                                        comp.PlayFastDestroyAnim(new ElementAnimator.ElementAnimParams
                                            {Score = ScoreManager.Instance.GetMatchMultiplier()});
                                    }

                                    // Registers the passed element as destroyed with the chain
                                    // controller.
                                    GameBoardManager.Instance.GetChainController().ChainUtils.AddCandidateElement(
                                        hittedElement.Center,
                                        (int) GameChainConsts.ChainType.Destroyed);
                                }
                            }
                            else
                            {
                                TopHit();
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    if (_hitElementCenter != null)
                    {
                        _logger.LogErrorFormat(this, "!!! _hitElementCenter = {0}, {1}: {2}", _hitElementCenter.X,
                            _hitElementCenter.Y, e);
                    }
                    else
                    {
                        _logger.LogErrorFormat(this, "!!! _hitElementCenter = NULL: {0}", e);
                    }
                }

                if (unpause == true)
                {
                    PauseBullet(false);
                }

                return;
            }

            // Non-fire path: the bullet settles on the free grid point nearest its position next
            // to the hit cell.
            _bulletPoint = GameUtils.Instance.GetNearestPoint(transform.position, _hitElementCenter);
            if (_bulletPoint == null && !_testLaunch)
            {
                _logger.LogErrorFormat(this, "!Unable to get bulletPoint: GetNearestPoint({0}, {1}, {2}) returns NULL",
                    transform.position, _hitElementCenter.X, _hitElementCenter.Y);
                // Without a point, game time is stopped and the shot isn't reported.
                Time.timeScale = 0;
                if (unpause == true)
                {
                    PauseBullet(false);
                }

                return;
            }

            // Bomb bullets add one match multiplier of score and show it as popup text at the
            // impact.
            if (_gameElementScript.CurrentBulletType == BulletType.TypeBomb)
            {
                BulletEffectManager.Instance.PlayAnimation(BulletEffectManager.AnimationType.Bomb, transform.position);
                Singleton<ScoreManager>.Instance.AddScore(Singleton<ScoreManager>.Instance.GetMatchMultiplier());
                GameElementEffects.Instance.PlayEffect(AnimationType.PopupText, (Vector3)transform.position, null, new Hashtable
                {
                    {"score", Singleton<ScoreManager>.Instance.GetMatchMultiplier()},
                    {"textColor", Singleton<ScoreManager>.Instance.ScoreUtils.GetMatchScoreColor(Singleton<ScoreManager>.Instance.GetMatchMultiplier())}
                });
            }

            StopAndReport();
        }

        /// <summary>
        /// Advances to the next aim pivot and snaps there when the signed x and y offsets from it
        /// are both below the bird collider radius. The index starts at 0 and is incremented first,
        /// so the first bounce uses pivot 1.
        /// </summary>
        private void TryUpdatePosition()
        {
            _currentPivot++;
            if (_sightPivots.Length > _currentPivot)
            {
                if (transform.localPosition.x - _sightPivots[_currentPivot].x < GameConsts.BirdColliderRadius)
                {
                    if (transform.localPosition.y - _sightPivots[_currentPivot].y < GameConsts.BirdColliderRadius)
                    {
                        transform.localPosition = _sightPivots[_currentPivot];
                    }
                }
            }
        }

        /// <summary>
        /// Top-helper event handler: adds one match multiplier of score with a popup, then attempts
        /// a top hit.
        /// </summary>
        private void TopHelperHit()
        {
            Singleton<ScoreManager>.Instance.AddScore(Singleton<ScoreManager>.Instance.GetMatchMultiplier());
            GameElementEffects.Instance.PlayEffect(AnimationType.PopupText, (Vector3)transform.position, null, new Hashtable
            {
                {"score", Singleton<ScoreManager>.Instance.GetMatchMultiplier()},
                {"textColor", Singleton<ScoreManager>.Instance.ScoreUtils.GetMatchScoreColor(Singleton<ScoreManager>.Instance.GetMatchMultiplier())}
            });
            TopHit();
        }

        /// <summary>
        /// Acts only for a fire bullet that hasn't reported yet. It freezes the body, plays the
        /// fire effect, reports the hit and resets.
        /// </summary>
        private void TopHit()
        {
            if (_gameElementScript.CurrentBulletType == BulletType.TypeFire
                && _hitReported == false)
            {
                if (IsInvoking("StartProcessCollision") == true)
                {
                    _stopProcessCollision = true;
                    _triggeredObjects.Clear();
                }

                // A new list is created, so entries queued before this point are not processed
                // further.
                _triggeredObjects = new List<GameObject>();

                if (_bulletRigidBody.velocity != Vector2.zero)
                {
                    // The live velocity is kept for the report only if the body is still moving;
                    // otherwise the paused value stays.
                    _bulletVelocity = _bulletRigidBody.velocity;
                    _bulletRigidBody.velocity = Vector2.zero;
                }

                _bulletRigidBody.isKinematic = true;

                BulletEffectManager.Instance.PlayAnimation(BulletEffectManager.AnimationType.Fire,
                    transform.position);
                GameEventManager.Instance.ReportHit(new BirdHitParams(_hitElementCenter,
                    transform.position, _gameElementScript.CurrentBulletType, _bulletVelocity, _bulletPoint));
                _hitReported = true;
                ResetBullet();
            }
        }

        /// <summary>
        /// Clearing the queue first ends the batch loop in StartProcessCollision once this call
        /// returns.
        /// </summary>
        private void StopAndReport()
        {
            _triggeredObjects.Clear();
            
            if (_hitReported == false)
            {
                _hitReported = true;
                GameEventManager.Instance.ReportHit(new BirdHitParams(_hitElementCenter,
                    transform.position, _gameElementScript.CurrentBulletType, _bulletVelocity, _bulletPoint));
                // The report has already captured the stored velocity before it is overwritten
                // here.
                _bulletVelocity = _bulletRigidBody.velocity;
                ResetBullet();
            }
        }


        /// <summary>
        /// Disables the collider and makes the body kinematic, so no trigger or force affects the
        /// bullet until the next launch.
        /// </summary>
        private void StopBullet()
        {
            _gameElementScript.StopBulletAnimation();
            _bulletRigidBody.velocity = Vector2.zero;
            _bulletRigidBody.isKinematic = true;
            GetComponent<Collider2D>().enabled = false;
            _pauseOn = false;
            if (_bulletPoint != null)
            {
                transform.position = GameUtils.Instance.PointToCoords(_bulletPoint, true);
            }
        }

        /// <summary>
        /// Board mouse-up handler: ignored while a shot is locked or the sight disallows launching;
        /// otherwise it locks and reports a launch request at the click point.
        /// </summary>
        private void CheckLaunchPossible(Vector3 point, bool isPopupDisplayed)
        {
            if (BulletLocked || !GameSight.Instance.IsLaunchAvailable())
            {
                return;
            }

            BulletLocked = true;
            GameEventManager.Instance.ReportLaunchInit(point);
        }

        /// <summary>
        /// Runs once per frame while the lock holds. Leaving past the side bound (either sign) or
        /// below the bottom bound counts as a miss.
        /// </summary>
        IEnumerator CheckBulletPosition()
        {
            while (BulletLocked)
            {
                if (System.Math.Abs(transform.position.x) > _sideBound ||
                    transform.position.y < _bottomBound)
                {
                    // A miss is reported with no hit cell, type Red and zero velocity, then the
                    // bullet is reset.
                    GameEventManager.Instance.ReportHit(new BirdHitParams(
                        null,
                        transform.position, BulletType.Red, Vector2.zero));
                    BulletEffectManager.Instance.PlayAnimation(BulletEffectManager.AnimationType.Simple,
                        transform.position);
                    ResetBullet();
                    yield break;
                }

                // Yielding a non-null value waits one frame.
                yield return 1;
            }
        }

        private void CalculateBounds()
        {
            if (GameUtils.Instance.GetScreenWidth() == 0)
            {
                return;
            }
            // With a width of 640 and a cell of 40, the side bound is 320 + 120 = 440. Integer
            // division drops halves from odd widths.
            _sideBound = GameUtils.Instance.GetScreenWidth() / 2 + GameConsts.CellWidth * 3;
            _bottomBound = -1 * GameUtils.Instance.GetTopBound() - GameConsts.CellWidth * 3;
            _boundsCalculated = true;
        }
        #endregion
    }
}
