/*
 * Draws and maintains the aiming guide for launching birds. While the player drags, the pointer is
 * turned into a clamped launch angle. A path is then traced from the nest with three parallel 2D
 * raycasts that bounce off helper walls, and the resulting pivots go to a sight builder for
 * drawing. Listeners are attached in stages: Init waits for level-ready, InitSight hooks level and
 * boost events, and the boosts-applied event attaches the input handlers, which level complete,
 * restart or boss death detach again. At launch the pivots and angle computed while aiming go to
 * the bullet controller, and per-level shot analytics are updated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Game;
using Game.GameObjects;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Logger;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Controller;

namespace BubbleBirds5.Game
{
    public class GameSight : Singleton<GameSight>
    {
        /// <summary>
        /// A single event instance is reused: its isVisiable field is overwritten and the same
        /// object is reported on every visibility change.
        /// </summary>
        private SightChangeVisiable _eventChangeVisiableSight = new SightChangeVisiable();

        /// <summary>
        /// Added to the nest's top y to get the lowest pointer height that shows the sight; also
        /// used as the z of the launch position.
        /// </summary>
        private const float OFFSET_MIN_HEIGHT = 30f;

        /// <summary>
        /// Must hold a component implementing ISightBuilder, otherwise the SightBuilder getter
        /// throws on first use.
        /// </summary>
        [SerializeField]
        private GameObject _objSightBuilder;

        /// <summary>
        /// Cleared and refilled by BuildUiSight and handed to _sightData by reference, so the
        /// builder sees the same list instance each time.
        /// </summary>
        private List<SightPoint.DataPoint> _pointSight = new List<SightPoint.DataPoint>();

        /// <summary>
        /// Origin of every traced path and of the launch, taken from the nest's top point in
        /// RecalculatePoints.
        /// </summary>
        private Vector2 _startSightPoint;

        /// <summary>
        /// Degrees, 0 meaning straight up and positive values pointing left, clamped to
        /// ±MaxAngleSight by CalculateStartAngle.
        /// </summary>
        private float _sightAngle;

        /// <summary>
        /// Maximum length of a traced segment: the vertical play area rounded to an even number of
        /// sight sprites.
        /// </summary>
        private float _fullSightLength;

        private Vector3 _pointForShoot;

        /// <summary>
        /// Along with _sightMoveReported and _sightMovePause, this throttles move reports to one
        /// per sight-move clip length.
        /// </summary>
        private float _previousPointX;

        private Vector3 _previousPosition;

        /// <summary>
        /// While true, CanShowSightForPoint rejects every point; set by InitSight and mouse up,
        /// cleared by an in-bounds mouse down.
        /// </summary>
        private bool _sightLock;

        private bool _sightMoveReported = false;

        private float _sightMovePause = 0;

        /// <summary>
        /// Start point, each bounce point and the end point of the current path; its count at
        /// launch decides whether a shot is a ricochet.
        /// </summary>
        private List<Vector3> _sightPivots;

        /// <summary>
        /// One entry per traced segment; its count tells GetIntersectionPoints which segment is
        /// being cast.
        /// </summary>
        private List<float> _distance;

        /// <summary>
        /// When true, the MAX_SIGHT_PIVOTS cap in GetSightPoints is skipped.
        /// </summary>
        private bool _extendSight;

        /// <summary>
        /// Change this only through SightShowed so the builder and the visibility event stay in
        /// sync.
        /// </summary>
        private bool _sightShowed;

        /// <summary>
        /// This and the next point define a line from the nest top out to the right bound; pointer
        /// positions below it are lifted onto it by AdjustYCoord.
        /// </summary>
        private Vector2 _sightCorrectionPoint1;

        private Vector2 _sightCorrectionPoint2;

        private ISightBuilder _sightBuilder;

        private SightBuildData _sightData = new SightBuildData();

        /// <summary>
        /// Guards InitAnalytics so the distance factor is computed once per instance.
        /// </summary>
        private bool _isAnalyticsInitied;

        /// <summary>
        /// Aim time and shot distances are running sums over a level; the getters divide them by
        /// _shotsCount.
        /// </summary>
        private float _averageAimTime;

        private float _currentAimTime;

        private float _aimStartTime;

        private float _averageGoodShotDistance;

        private float _averageBadShotDistance;

        private float _currentShootDistance;

        private float _distancePercentFactor;

        private int _ricochetShotsCount;

        private int _shotsCount;

        /// <summary>
        /// BirdsCounter as captured at the last bird hit, compared with the live counter when the
        /// level proceeds.
        /// </summary>
        private int _birdsCount;

        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

        private float MinHeightShowSight
        {
            get
            {
                return _sightCorrectionPoint1.y + OFFSET_MIN_HEIGHT;
            }
        }

        /// <summary>
        /// Resolves the builder lazily on first access and calls Init on it exactly once; a missing
        /// object or component throws instead of returning null.
        /// </summary>
        private ISightBuilder SightBuilder
        {
            get
            {
                if (_sightBuilder == null)
                {
                    if (_objSightBuilder != null)
                    {
                        _sightBuilder = _objSightBuilder.GetComponent<ISightBuilder>();
                        if (_sightBuilder != null)
                        {
                            _sightBuilder.Init();
                        }
                        else
                        {
                            throw new Exception("Cant get ISightBuilder");
                        }
                    }
                    else
                    {
                        throw new Exception("_objSightBuilder is not set");
                    }
                }

                return _sightBuilder;
            }
        }

        /// <summary>
        /// The setter acts only on a real change. ReportSightDisplayed fires when the old value was
        /// true, so it fires on hiding, before the field flips.
        /// </summary>
        private bool SightShowed
        {
            get
            {
                return _sightShowed;
            }
            set
            {
                if (_sightShowed != value)
                {
                    if (_sightShowed)
                    {
                        GameEventManager.Instance.ReportSightDisplayed();
                    }
                    _sightShowed = value;
                    SightBuilder.IsActive = value;
                    _eventChangeVisiableSight.isVisiable = _sightShowed;
                    GEvents.Report(_eventChangeVisiableSight, null);
                }
            }
        }

        private float LenghtLastSegmentSight
        {
            get
            {
                return GameConsts.LastSightSegmentLenght;
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps a repeated Init from subscribing
        /// OnLevelReadyAction twice.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            GameEventManager.Instance.LevelReadyAction -= OnLevelReadyAction;
            GameEventManager.Instance.LevelReadyAction += OnLevelReadyAction;
        }

        /// <summary>
        /// Has to run before any aiming, because it allocates _sightPivots and _distance, which
        /// ResetSight and GetSightPoints use. It also leaves the sight locked and hidden.
        /// </summary>
        public void InitSight()
        {
            // Example: bounds 1000 and 0 with a sprite width of 30 give 33 whole sprites, rounded
            // up to the even 34, so the length is 1020.
            _fullSightLength = RoundSightLength((GameUtils.Instance.GetTopBound() - GameUtils.Instance.GetBottomBound()) * 1f);
            if (PermanentController.Instance.IsActive(PermanentType.ExtendAimer))
            {
                ExtendSightLength();
            }
            GameEventManager.Instance.FirstNestBirdChangedAction += OnChangeBullet;
            GameEventManager.Instance.BoostsAppliedAction += SetListeners;
            GameEventManager.Instance.LevelCompleteAction += RemoveListeners;
            GameEventManager.Instance.LevelRestartInitAction += RemoveListeners;
            GameEventManager.Instance.BossDeathAction += RemoveListeners;
            GameEventManager.Instance.LevelRestartCompleteAction += ReAddListeners;
            _sightMovePause = AudioManager.Instance.GetClipLength(AudioManager.ClipType.SightMove);
            _sightLock = true;
            SightBuilder.IsActive = false;
            _sightPivots = new List<Vector3>();
            _distance = new List<float>();
            RecalculatePoints();
        }

        /// <summary>
        /// Calls CaluclateSightForPoint directly for a point 300 units above bird 0, so the path is
        /// built and shown even though the sight is locked.
        /// </summary>
        public void SightPreinit()
        {
            CaluclateSightForPoint(GameNestController.Instance.GetBirdPosition(0) + new Vector3(0, 300, 0));
        }

        /// <summary>
        /// Routed through OnMouseMove, which fails CanShowSightForPoint while the lock from
        /// InitSight is set and so hides the preinit sight; the builder is then also switched off.
        /// </summary>
        public void SightPreinitComplete()
        {
            OnMouseMove(GameNestController.Instance.GetBirdPosition(0));
            SightBuilder.IsActive = false;
        }

        public void UpdateSightColor()
        {
            _sightData.bulletType = GameNestController.Instance.GetBird(0).CurrentBulletType;
        }

        /// <summary>
        /// Returns whether a sight was showing and hides it at the same time, so a second call
        /// returns false until the sight is shown again.
        /// </summary>
        public bool IsLaunchAvailable()
        {
            bool oldSightState = SightShowed;
            SightShowed = false;
            return oldSightState;
        }

        /// <summary>
        /// Touches the event manager only if it still exists, so teardown does not depend on which
        /// singleton is disposed first.
        /// </summary>
        public override void Dispose()
        {
            if (GameEventManager.Exist)
            {
                GameEventManager.Instance.BoostsAppliedAction -= SetListeners;
                GameEventManager.Instance.GameboardMouseLBDown -= SightOnMouseDown;
                GameEventManager.Instance.GameboardMouseLBUpUnfiltered -= SightOnMouseUp;
                GameEventManager.Instance.LevelCompleteAction -= RemoveListeners;
                GameEventManager.Instance.LevelRestartInitAction -= RemoveListeners;
                GameEventManager.Instance.BossDeathAction -= RemoveListeners;
                GameEventManager.Instance.LevelRestartCompleteAction -= ReAddListeners;
                GameEventManager.Instance.BirdHitAction -= ProcessBirdHit;
                GameEventManager.Instance.LevelProceedAction -= ProcessLevelProceed;
                GameEventManager.Instance.LevelWinAction -= ProcessLevelProceed;
                GameEventManager.Instance.LevelLoseAction -= ProcessLevelProceed;
            }

            base.Dispose();
        }

        /// <summary>
        /// The average getters divide by _shotsCount; with no shots the float division gives NaN
        /// for a zero sum.
        /// </summary>
        public float GetAverageAimTime()
        {
            _logger.LogFormat(this, "GetAverageAimTime = {0}", _averageAimTime / _shotsCount * 1f);
            return (_averageAimTime / _shotsCount) * 1f;
        }

        /// <summary>
        /// Distances are stored as percentages of the nest-to-screen-top distance (see
        /// InitAnalytics).
        /// </summary>
        public float GetAverageGoodDistance()
        {
            _logger.LogFormat(this, "GetAverageGoodDistance = {0}", _averageGoodShotDistance / _shotsCount * 1f);
            return (_averageGoodShotDistance / _shotsCount) * 1f;
        }

        public float GetAverageBadDistance()
        {
            _logger.LogFormat(this, "GetAverageBadDistance = {0}", _averageBadShotDistance / _shotsCount * 1f);
            return (_averageBadShotDistance / _shotsCount) * 1f;
        }

        public int GetRicochetShotsCount()
        {
            return _ricochetShotsCount;
        }

        /// <summary>
        /// The nest's top point depends on layout, so the correction points are recomputed on
        /// enable and whenever the ad banner appears or disappears.
        /// </summary>
        private void OnEnable()
        {
            ADController.Instance.BannerShowChanged += OnChangeVisiableAdBanner;
            RecalculatePoints();
        }

        private void OnDisable()
        {
            if (ADController.Exist)
            {
                ADController.Instance.BannerShowChanged -= OnChangeVisiableAdBanner;
            }
        }

        private void OnChangeVisiableAdBanner(bool val)
        {
            RecalculatePoints();
        }

        /// <summary>
        /// Example for the second point: with right bound 500, lower launch bound 100 and
        /// MaxAngleSight 80, cos 80° ≈ 0.174, so the point is (500, ≈186.8).
        /// </summary>
        private void RecalculatePoints()
        {
            _startSightPoint = GameNestController.Instance.GetTopPointNest();
            _sightCorrectionPoint1 = _startSightPoint;
            _sightCorrectionPoint2 = new Vector2(GameUtils.Instance.GetRightBound(), GameUtils.Instance.GetLaunchBoundLower() + GameUtils.Instance.GetRightBound() * Mathf.Cos(GameConsts.MaxAngleSight * Mathf.PI / 180));
        }

        private void ExtendSightLength(bool newState = true)
        {
            _extendSight = newState;
        }

        /// <summary>
        /// Extended sight is only switched off here, when the permanent has lapsed; switching it on
        /// happens in InitSight.
        /// </summary>
        private void OnLevelReadyAction()
        {
            if (_extendSight && !PermanentController.Instance.IsActive(PermanentType.ExtendAimer))
            {
                ExtendSightLength(false);
            }
            InitAnalytics();
            ResetSightAnalytics();
        }

        /// <summary>
        /// Removes itself from BoostsAppliedAction so input is hooked once per level;
        /// ReAddListeners re-arms it after a restart. The drag handler is assigned with =,
        /// replacing any other handler on that delegate.
        /// </summary>
        private void SetListeners()
        {
            GameEventManager.Instance.BoostsAppliedAction -= SetListeners;
            GameEventManager.Instance.GameboardMouseDrag = OnMouseMove;
            GameEventManager.Instance.GameboardMouseLBDown += SightOnMouseDown;
            GameEventManager.Instance.GameboardMouseLBUpUnfiltered += SightOnMouseUp;
            GameEventManager.Instance.LaunchInitAction += OnLaunchBulletToPoint;
            GameEventManager.Instance.ApplicationFocus += OnFocus;
            GameEventManager.Instance.BirdHitAction += ProcessBirdHit;
            GameEventManager.Instance.LevelProceedAction += ProcessLevelProceed;
            GameEventManager.Instance.LevelWinAction += ProcessLevelProceed;
            GameEventManager.Instance.LevelLoseAction += ProcessLevelProceed;
        }

        /// <summary>
        /// Calls SightOnMouseUp to lock and clear an aim in progress. The drag delegate stays
        /// assigned, but the lock makes OnMouseMove hide the sight.
        /// </summary>
        private void RemoveListeners()
        {
            GameEventManager.Instance.GameboardMouseLBDown -= SightOnMouseDown;
            GameEventManager.Instance.GameboardMouseLBUpUnfiltered -= SightOnMouseUp;
            GameEventManager.Instance.LaunchInitAction -= OnLaunchBulletToPoint;
            GameEventManager.Instance.ApplicationFocus -= OnFocus;
            SightOnMouseUp(Vector3.zero, false);
            GameEventManager.Instance.BirdHitAction -= ProcessBirdHit;
            GameEventManager.Instance.LevelProceedAction -= ProcessLevelProceed;
            GameEventManager.Instance.LevelWinAction -= ProcessLevelProceed;
            GameEventManager.Instance.LevelLoseAction -= ProcessLevelProceed;
        }

        private void ReAddListeners()
        {
            GameEventManager.Instance.BoostsAppliedAction += SetListeners;
        }

        private void OnFocus(bool focused)
        {
            if (!focused)
            {
                SightShowed = false;
            }
        }

        /// <summary>
        /// Only presses strictly between the bottom and top bounds start an aim; they unlock the
        /// sight, start the aim timer and draw at once.
        /// </summary>
        private void SightOnMouseDown(Vector3 point)
        {
            if (point.y < GameUtils.Instance.GetTopBound() && point.y > GameUtils.Instance.GetBottomBound())
            {
                _aimStartTime = Time.realtimeSinceStartup;
                _sightLock = false;
                OnMouseMove(point);
            }
        }

        /// <summary>
        /// The builder is switched off directly rather than through SightShowed, so _sightShowed
        /// keeps its value and IsLaunchAvailable can still report the aim that was showing.
        /// </summary>
        private void SightOnMouseUp(Vector3 point, bool isPopupDisplayed)
        {
            _sightLock = true;
            ResetSight();
            SightBuilder.IsActive = false;
        }

        /// <summary>
        /// The visibility check runs before the duplicate check, so a rejected point hides the
        /// sight even if it equals the last position.
        /// </summary>
        private void OnMouseMove(Vector3 point)
        {
            if (!CanShowSightForPoint(point))
            {
                if (SightShowed)
                {
                    SightShowed = false;
                }
                return;
            }

            if (_previousPosition.Equals(point))
            {
                return;
            }

            // An x within tolerance of zero becomes ±0.1 with its sign kept (for example 0.00001
            // becomes 0.1), which keeps the left/right branch in CalculateStartAngle stable.
            if (Math.Abs(point.x) < GameConsts.FloatTolerance)
            {
                point = new Vector3(Math.Abs(point.x) / (10 * point.x), point.y, point.z);
            }

            _previousPosition = point;
            CaluclateSightForPoint(point);
        }

        /// <summary>
        /// Rejects the point while locked, while a bird is in flight, while the nest animation
        /// blocks, or when the point lies outside the side bounds, above the top bound or below
        /// MinHeightShowSight.
        /// </summary>
        private bool CanShowSightForPoint(Vector3 point)
        {
            bool isBirdLaunched = BirdBulletController.Instance.IsBirdLaunched();
            bool isNestStartAnimation = GameNestController.Instance.GetAnimationBlock();
            bool isPointGreaterTopBound = point.y > GameUtils.Instance.GetTopBound();
            bool isPointLessMinYValue = point.y < MinHeightShowSight;
            bool isPointLessLeftBound = point.x < GameUtils.Instance.GetLeftBound();
            bool isPointGreaterRightBound = point.x > GameUtils.Instance.GetRightBound();
            if (_sightLock || isBirdLaunched || isNestStartAnimation || isPointLessMinYValue || isPointLessLeftBound ||
                isPointGreaterRightBound || isPointGreaterTopBound)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Intersects the vertical line x = |point.x| with the correction line, so t reduces to
        /// (|x| - p1.x) / (p2.x - p1.x). Using |x| mirrors the right half onto the left. Example:
        /// p1 (0,200), p2 (500,300), point (-250,210) gives t 0.5 and y 250, so the point becomes
        /// (-250,250).
        /// </summary>
        private Vector2 AdjustYCoord(Vector2 point)
        {
            Vector2 x = new Vector2(Math.Abs(point.x), point.y);
            Vector2 x1 = new Vector2(Math.Abs(point.x), point.y + 1);

            float det = (_sightCorrectionPoint2.x - _sightCorrectionPoint1.x) * (x1.y - x.y) - (_sightCorrectionPoint2.y - _sightCorrectionPoint1.y) * (x1.x - x.x);
            float t = (((x.x - _sightCorrectionPoint1.x) * (x1.y - x.y)) - ((x.y - _sightCorrectionPoint1.y) * (x1.x - x.x))) / det;
            float resultY = _sightCorrectionPoint1.y + (_sightCorrectionPoint2.y - _sightCorrectionPoint1.y) * t;

            return resultY > point.y ? new Vector2(point.x, resultY) : point;
        }

        /// <summary>
        /// Pipeline: lift the point, derive the clamped angle, replace the point with one 100 units
        /// along that angle so tracing uses the clamped direction, trace the pivots, build the
        /// visuals and show them.
        /// </summary>
        private void CaluclateSightForPoint(Vector3 point)
        {
            if (!_sightMoveReported && Math.Abs(_previousPointX - point.x) > GameConsts.SightMoveTolerance)
            {
                _sightMoveReported = true;
                // Unity's Invoke calls ResetMoveReportFlag by name after the clip length, which
                // re-enables the next move report.
                Invoke("ResetMoveReportFlag", _sightMovePause);
                GameEventManager.Instance.ReportSightMoved();
            }
            _previousPointX = point.x;
            _pointForShoot = AdjustYCoord(point);
            _sightAngle = CalculateStartAngle(_pointForShoot);
            _pointForShoot = CalculatePointForShoot(_sightAngle);
            _sightPivots = GetSightPoints(_pointForShoot);
            BuildUiSight();
            SightShowed = true;
        }

        /// <summary>
        /// The angle is negated before sin/cos, so 0 points straight up and positive angles point
        /// left. Example: 30 gives an offset of (-50, 86.6).
        /// </summary>
        private Vector2 CalculatePointForShoot(float angle)
        {
            double radAngle = -0.017453292519943295 * angle;
            return new Vector2(_startSightPoint.x + (float) (100 * Math.Sin(radAngle)), _startSightPoint.y + (float) (100 * Math.Cos(radAngle)));
        }

        /// <summary>
        /// Works from the slope between the start point and the mouse, then shifts by ±90 so 0
        /// means vertical. Example: start (0,0) and mouse (100,100) give atan 45 - 90 = -45, which
        /// CalculatePointForShoot turns back into a right-pointing direction. A mouse directly
        /// above the start returns 0 without clamping.
        /// </summary>
        private float CalculateStartAngle(Vector2 mousePoint)
        {
            float angle;
            if (Math.Abs(mousePoint.x - _startSightPoint.x) > GameConsts.FloatTolerance)
            {
                angle = 57.29578f * Mathf.Atan((mousePoint.y - _startSightPoint.y) / (mousePoint.x - _startSightPoint.x));
            }
            else
            {
                return 0;
            }
            // The side is chosen from the mouse's own x sign, not from its x relative to the start
            // point.
            if (mousePoint.x < 0)
            {
                angle += 90;
            }
            else
            {
                angle -= 90;
            }
            if (angle < -GameConsts.MaxAngleSight)
            {
                angle = -GameConsts.MaxAngleSight;
            }
            else if (angle > GameConsts.MaxAngleSight)
            {
                angle = GameConsts.MaxAngleSight;
            }
            return angle;
        }

        /// <summary>
        /// Traces the path segment by segment. A centre ray hits walls and the board, two side rays
        /// offset by the bird radius hit only the board, and the nearest hit ends the segment. Side
        /// walls, and the top wall on rotated levels, reflect the direction and continue the path.
        /// The wall just hit is left out of the next cast, so a ray starting on it does not hit it
        /// again.
        /// </summary>
        private List<Vector3> GetSightPoints(Vector2 sightPoint)
        {
            List<Vector3> pivotsList = new List<Vector3>();
            bool sightComplite = false;
            ResetSight();

            int fullWrmask = (1 << GameConsts.GameLayer) | 1 << GameConsts.WallHelperLayerLeft | 1 << GameConsts.WallHelperLayerRight | 1 << GameConsts.WallHelperLayerTop;
            int layerBulletMask = 0;
            int currentLayerMask = fullWrmask;

            // Hard limit of 21 traced segments, whatever the pivot cap.
            int circleCounter = 0;
            Vector2 directionVector = (sightPoint - _startSightPoint).normalized;
            pivotsList.Add(_startSightPoint);
            Vector2[] CalculatedPoints = CalculatePoints(_startSightPoint, directionVector);
            while (!sightComplite)
            {
                circleCounter++;
                if (circleCounter > 21)
                {
                    break;
                }
                // Adding the masks combines them as long as the bullet bit is not already in
                // currentLayerMask.
                RaycastHit2D[] rays = GetIntersectionPoints(CalculatedPoints, directionVector, currentLayerMask + layerBulletMask);
                // Starts above any possible ray length, so the first hit found is always nearer.
                float minDistance = _fullSightLength * 2;
                int minIndex = 0;
                Vector2 mirrorVector = Vector2.right;
                // With no hit on any ray the segment runs its full cast length, which
                // GetIntersectionPoints stored in rays[2].distance, and the path ends.
                if (rays[0].collider == null && rays[1].collider == null && rays[2].collider == null)
                {
                    minDistance = rays[2].distance;
                    minIndex = 2;
                    sightComplite = true;
                }
                else
                {
                    for (int i = 0; i < rays.Length; i++)
                    {
                        // Using >= lets a tie go to the later index, so the centre ray wins over
                        // an equally near side ray.
                        if (rays[i].collider != null && minDistance >= rays[i].distance)
                        {
                            minDistance = rays[i].distance;
                            minIndex = i;
                        }
                    }
                }
                RaycastHit2D point = rays[minIndex];
                if (point.collider != null)
                {
                    switch (point.collider.tag)
                    {
                        case "SightHelperLeft":
                            {
                                mirrorVector = Vector2.right;
                                // Subtraction clears the wall's bit because fullWrmask always
                                // contains it.
                                currentLayerMask = fullWrmask - (1 << GameConsts.WallHelperLayerLeft);
                                break;
                            }
                        case "SightHelperRight":
                            {
                                mirrorVector = Vector2.right;
                                currentLayerMask = fullWrmask - (1 << GameConsts.WallHelperLayerRight);
                                break;
                            }
                        // On non-rotated levels the direction is left unchanged here, because
                        // IsCompletedSightForHit ends the path at the top wall anyway. After a top
                        // bounce, bullets are included in every later cast of this trace.
                        case "SightHelperTop":
                            {
                                if (GameUtils.Instance.IsLevelRotate())
                                {
                                    mirrorVector = Vector2.up;
                                    currentLayerMask = fullWrmask - (1 << GameConsts.WallHelperLayerTop);
                                    layerBulletMask = 1 << GameConsts.BulletLayer;
                                }
                                break;
                            }
                    }
                    sightComplite = IsCompletedSightForHit(point);
                }
                _distance.Add(minDistance);
                if (!sightComplite)
                {
                    // calculate next reflected sight startpoint
                    Vector2 nextBasePoint;

                    // A centre hit bends at the hit point. For a side hit, the midpoint of the
                    // side origins equals the centre origin, so the bend is where the centre sits
                    // when the bird's edge touches.
                    if (minIndex == 2)
                    {
                        nextBasePoint = rays[minIndex].point;
                    }
                    else
                    {
                        nextBasePoint = (CalculatedPoints[0] + CalculatedPoints[1]) / 2 + (directionVector * minDistance);
                    }

                    // A normal of Vector2.right negates x (side walls) and Vector2.up negates y
                    // (top wall).
                    directionVector = Vector2.Reflect(directionVector, mirrorVector);

                    pivotsList.Add(nextBasePoint);
                    CalculatedPoints = CalculatePoints(nextBasePoint, directionVector);
                }
                else
                {
                    pivotsList.Add(CalculatedPoints[2] + (directionVector * minDistance));
                }
                // if max sight segments count, end calculation
                if (pivotsList.Count > GameConsts.MAX_SIGHT_PIVOTS && !_extendSight)
                {
                    sightComplite = true;

                    pivotsList.RemoveAt(pivotsList.Count - 1);
                }
            }
            return pivotsList;
        }

        /// <summary>
        /// Any non-wall hit ends the path. The top wall ends it for fire bullets or on non-rotated
        /// levels. Side walls never end it.
        /// </summary>
        private bool IsCompletedSightForHit(RaycastHit2D hitPoint)
        {
            bool isTopWall = hitPoint.collider.CompareTag("SightHelperTop");
            bool isLeftWall = hitPoint.collider.CompareTag("SightHelperLeft");
            bool isRightWall = hitPoint.collider.CompareTag("SightHelperRight");
            if (isTopWall || isLeftWall || isRightWall)
            {
                if (isTopWall)
                {
                    if (GameNestController.Instance.GetBird(0).CurrentBulletType == BulletType.TypeFire)
                    {
                        return true;
                    }
                    if (!GameUtils.Instance.IsLevelRotate())
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the first pivot as start, the last as end and all others as turns; a single pivot
        /// counts as start.
        /// </summary>
        private void BuildUiSight()
        {
            _pointSight.Clear();
            for (int i = 0; i < _sightPivots.Count; i++)
            {
                SightPoint.DataPoint dataPoint = new SightPoint.DataPoint()
                {
                    position = _sightPivots[i],
                    type = i == 0 ? SightPoint.TypePoint.start : (i == _sightPivots.Count - 1) ? SightPoint.TypePoint.end : SightPoint.TypePoint.turn
                };
                _pointSight.Add(dataPoint);
            }
            _sightData.PointsForBuild = _pointSight;
            CalculateRotationPoints(_sightData);
            SightBuilder.BuildSight(_sightData);
        }

        /// <summary>
        /// Each point's rotation faces the next point; the last one reuses the direction from its
        /// predecessor. Every call also receives the previous point's rotation.
        /// </summary>
        private void CalculateRotationPoints(SightBuildData data)
        {
            int countAllPoints = data.PointsForBuild.Count;
            Quaternion lastPointRotation = Quaternion.identity;
            for (int i = 0; i < countAllPoints; i++)
            {
                SightPoint.DataPoint currentPoint = data.PointsForBuild[i];
                currentPoint.rotation = (i != countAllPoints - 1) ?
                    SightHelper.CreateQuaternion(currentPoint.position,
                                       data.PointsForBuild[i + 1].position, lastPointRotation) :
                    SightHelper.CreateQuaternion(data.PointsForBuild[i - 1].position,
                                       currentPoint.position, lastPointRotation);

                lastPointRotation = currentPoint.rotation;
            }
        }

        /// <summary>
        /// (-y, x) is the left-hand normal of the direction. Example: direction (0,1) and radius r
        /// give side origins c + (-r,0) and c + (r,0), with the centre at index 2.
        /// </summary>
        private Vector2[] CalculatePoints(Vector2 centerPoint, Vector2 direction)
        {
            Vector2[] points = new Vector2[3];
            var baseV2 = new Vector2(-direction.y, direction.x);
            points[0] = (baseV2 * GameConsts.BirdColliderRadius) + centerPoint;
            points[1] = (baseV2 * -GameConsts.BirdColliderRadius) + centerPoint;
            points[2] = centerPoint;
            return points;
        }

        /// <summary>
        /// The third segment (two distances already recorded) is cast at the fixed last-segment
        /// length. Side rays are shortened to the centre hit minus the bird radius, so they report
        /// only board pieces the bird would touch first. Example: length 1000, centre hit at 400
        /// and radius 20 give side rays of 380.
        /// </summary>
        private RaycastHit2D[] GetIntersectionPoints(Vector2[] originPoints, Vector2 direction, int layerMask)
        {
            var count = originPoints.Length;
            var results = new RaycastHit2D[count];
            var distanceLenght = _fullSightLength;
            if (_distance.Count == 2)
            {
                distanceLenght = LenghtLastSegmentSight;
            }
            results[2] = Physics2D.Raycast(originPoints[2], direction, distanceLenght, layerMask);
            if(results[2].collider != null && results[2].distance - GameConsts.BirdColliderRadius < distanceLenght)
            {
                distanceLenght = results[2].distance - GameConsts.BirdColliderRadius;
            }
            results[0] = Physics2D.Raycast(originPoints[0], direction, distanceLenght, 1 << GameConsts.GameLayer);
            results[1] = Physics2D.Raycast(originPoints[1], direction, distanceLenght, 1 << GameConsts.GameLayer);
            if (results[0].collider == null && results[1].collider == null && results[2].collider == null)
            {
                // When nothing was hit, the cast length, clamped at zero, is written into the
                // centre result so the caller gets a segment length.
                results[2].distance = (distanceLenght > 0) ? distanceLenght : 0;
            }
            return results;
        }

        /// <summary>
        /// Truncates to whole sprites, rounds an odd count up to even, and converts back to units.
        /// </summary>
        private int RoundSightLength(float actualLength)
        {
            int sightSegmentsCount = (int) (actualLength / GameConsts.SightSpriteWidth);
            if (sightSegmentsCount % 2 != 0)
            {
                sightSegmentsCount++;
            }
            sightSegmentsCount *= GameConsts.SightSpriteWidth;
            return sightSegmentsCount;
        }

        /// <summary>
        /// Aim time runs from the last in-bounds mouse down. The shot distance becomes a percentage
        /// through _distancePercentFactor. More than two pivots (start and end) count as a
        /// ricochet.
        /// </summary>
        private void OnLaunchBulletToPoint(Vector3 point)
        {
            _currentAimTime = Time.realtimeSinceStartup - _aimStartTime;
            var distance = Vector2.Distance(GameNestController.Instance.GetBirdPosition(0), point);
            _currentShootDistance = distance * _distancePercentFactor;
            if (_sightPivots.Count > 2)
            {
                _ricochetShotsCount++;
            }
            _logger.LogFormat(this, "<color=yellow>point = {0}, GetBirdPosition(0) = {1}, Current distance = {2} -> {3}</color>", point, GameNestController.Instance.GetBirdPosition(0), _currentShootDistance, distance);
            _shotsCount++;
            _pointForShoot = point;
            // Mirrors a point at or below the lower launch bound through the start point. Example:
            // start (0,100) and point (50,40) become (-50,160).
            if (point.y <= GameUtils.Instance.GetLaunchBoundLower())
            {
                _pointForShoot = new Vector3(2 * _startSightPoint.x - point.x, 2 * _startSightPoint.y - point.y, point.z);
            }
            BirdBulletController.Instance.Launch(
                new Vector3(_startSightPoint.x, _startSightPoint.y, OFFSET_MIN_HEIGHT),
                _sightAngle, _sightPivots, false);
        }

        private void OnChangeBullet(BulletType type)
        {
            _sightData.bulletType = type;
        }

        /// <summary>
        /// Zeroing _birdsCount here means a level proceed with no bird hit after the last move
        /// report is counted as a bad shot.
        /// </summary>
        private void ResetMoveReportFlag()
        {
            _sightMoveReported = false;
            _birdsCount = 0;
        }

        private void ResetSight()
        {
            _sightPivots.Clear();
            _distance.Clear();
        }

        /// <summary>
        /// Captures the board's bird counter at the moment of a hit, for comparison in
        /// ProcessLevelProceed.
        /// </summary>
        private void ProcessBirdHit()
        {
            _birdsCount = GameBoardManager.Instance.BirdsCounter;
            _logger.LogFormat(this, "ProcessBirdHit, _birdsCount = {0}", _birdsCount);
        }

        private void ProcessBirdHit(IBirdHitParams obj)
        {
            ProcessBirdHit();
        }

        /// <summary>
        /// A shot counts as good when BirdsCounter has dropped below the value captured at the last
        /// hit, and as bad otherwise. Aim time is added in both cases.
        /// </summary>
        private void ProcessLevelProceed()
        {
            if (_birdsCount > GameBoardManager.Instance.BirdsCounter)
            {
                _averageGoodShotDistance += _currentShootDistance;
                _logger.LogFormat(this, "ProcessLevelProceed, _averageGoodShotDistance = {0}, _currentShootDistance = {1}", _averageGoodShotDistance, _currentShootDistance);
            }
            else
            {
                _averageBadShotDistance += _currentShootDistance;
                _logger.LogFormat(this, "ProcessLevelProceed, _averageBadShotDistance = {0}, _currentShootDistance = {1}", _averageBadShotDistance, _currentShootDistance);
            }
            _averageAimTime += _currentAimTime;
            _logger.LogFormat(this, "ProcessLevelProceed, _averageAimTime = {0}, _currentAimTime = {1}", _averageAimTime, _currentAimTime);
        }

        /// <summary>
        /// Only the per-level sums and counts are reset; the current shot values and _birdsCount
        /// keep their last values.
        /// </summary>
        private void ResetSightAnalytics()
        {
            _logger.LogFormat(this, "ResetSightAnalytics");
            _shotsCount = 0;
            _ricochetShotsCount = 0;
            _averageAimTime = 0;
            _averageGoodShotDistance = 0;
            _averageBadShotDistance = 0;
        }

        /// <summary>
        /// Measures from bird 0 to the world point at the top centre of the screen (the ray
        /// origin), so that distance maps to 100. Example: a distance of 800 gives a factor of
        /// 0.125, and a 400-unit shot records as 50.
        /// </summary>
        private void InitAnalytics()
        {
            if (_isAnalyticsInitied)
            {
                return;
            }
            Camera mainCamera = GameUtils.Instance.ScreenCamera;
            Vector3 maxScreenPosition = mainCamera.ScreenPointToRay(new Vector3((float) mainCamera.pixelWidth / 2, mainCamera.pixelHeight)).GetPoint(0);
            var distance = Vector2.Distance(GameNestController.Instance.GetBirdPosition(0), maxScreenPosition);
            _distancePercentFactor = 100f / distance;
            _logger.LogFormat(this, "InitAnalytics screen cam = {0}, {1} -> {2}; d = {3}, _distancePercentFactor = {4}", mainCamera.pixelWidth, mainCamera.pixelHeight, maxScreenPosition, distance, _distancePercentFactor);
            _isAnalyticsInitied = true;
        }
    }
}
