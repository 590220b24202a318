/*
 * Lays out the play area for a game scene and keeps its lower part in step with ad changes.
 * SetGameObjectPositions does the setup: it places the board, nest, walls, sight helpers, bound
 * colliders and the optional side borders from screen-derived bounds, then starts the pool, bullet
 * effects, audio and top trigger. Ad events move the nest and bottom bound again through
 * ReinitLowerPartCoroutine. Events that arrive before setup ends are stored in
 * _needReinitLowerPart and run at the end of setup. Level load and restart events re-parent the
 * ceiling according to the level type.
 */
using UnityEngine;
using System.Collections;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Init game objects on non-main scene
    /// </summary>
    public class GameInitializationManager : Singleton<GameInitializationManager>
    {
        #region Inspector Variables
        [SerializeField] private GameObject _gameBoardObject;
        [SerializeField] private GameObject _gameNestObject;
        [SerializeField] private GameObject _leftBorder;
        [SerializeField] private GameObject _leftBorderEdge;
        [SerializeField] private GameObject _rightBorder;
        [SerializeField] private GameObject _rightBorderEdge;
        [SerializeField] private GameObject _ceiling;
        [SerializeField] private GameObject _sightHelperLeft;
        [SerializeField] private GameObject _sightHelperRight;
        [SerializeField] private GameObject _sightHelperTop;
        [SerializeField] private GameObject _bulletHelperTop;
        [SerializeField] private BoxCollider2D _topBound;
        [SerializeField] private BoxCollider2D _bottomBound;
        [SerializeField] private BoxCollider2D _leftBound;
        [SerializeField] private BoxCollider2D _rightBound;
        [SerializeField] private TopHelperTrigger _topTrigger;
        [SerializeField] private AtlasReferenceContainer _atlasContainer;
        #endregion
        private int _currentPlanet;
        /// <summary>
        /// Set only as the last step of SetGameObjectPositions; ScheduleReinitLowerPart reads it to
        /// choose between running now and deferring.
        /// </summary>
        private bool _initComplete;
        /// <summary>
        /// Records an ad event that came before setup finished, so the lower part is recalculated
        /// once setup is done.
        /// </summary>
        private bool _needReinitLowerPart;

        public void SetGameObjectPositions()
        {
            // Each handler is removed before it is added, so calling this method again still
            // leaves a single subscription; AdDisabled goes straight to ReinitLowerPart instead of
            // the schedule.
            ADController.Instance.AdDisabled -= ReinitLowerPart;
            ADController.Instance.AdDisabled += ReinitLowerPart;

            ADController.Instance.AdInitCompleted -= ScheduleReinitLowerPart;
            ADController.Instance.AdInitCompleted += ScheduleReinitLowerPart;
            ADController.Instance.AdBannerInitied -= ScheduleReinitLowerPart;
            ADController.Instance.AdBannerInitied += ScheduleReinitLowerPart;

            Input.multiTouchEnabled = false;
            SetGameBoardPosition();

            //Setting walls
            WallsController.Instance.InitWallsController();

            // Nest sits NestYPosition above the bottom bound at z 40; ReinitLowerPartCoroutine
            // repeats this formula, so both must change together.
            _gameNestObject.transform.position = new Vector3(0, GameUtils.Instance.GetBottomBound() + GameConsts.NestYPosition, 40);

            // Setting sight helper
            BoxCollider2D sightHelperLeftWallBox = _sightHelperLeft.GetComponent<BoxCollider2D>();
            // The helpers sit at y 0, so a height of 2.1 × top bound overhangs both ends, e.g. top
            // bound 500 gives 1050, spanning -525 to 525.
            Vector2 size = new Vector2(1, GameUtils.Instance.GetTopBound() * 2.1f);
            sightHelperLeftWallBox.size = size;
            _sightHelperRight.GetComponent<BoxCollider2D>().size = size;
            size = new Vector2(GameConsts.BirdColliderRadius, GameUtils.Instance.GetTopBound() * 2.1f);
            _leftBound.size = size;
            _rightBound.size = size;
            // Each sight helper is inset one bird radius from its screen edge, e.g. width 768 puts
            // the left one at -384 + radius.
            _sightHelperLeft.transform.position = new Vector3(-1 * (GameUtils.Instance.GetScreenWidth() / 2.0f) + GameConsts.BirdColliderRadius,
                0, 0);
            _sightHelperRight.transform.position = new Vector3((GameUtils.Instance.GetScreenWidth() / 2) - GameConsts.BirdColliderRadius, 0, 0);

            // Bullet helper sits below the top bound by half a cell minus one bird radius.
            _bulletHelperTop.transform.position = new Vector3(0, GameUtils.Instance.GetTopBound()) -
                (Vector3.up * (GameConsts.CellWidth / 2 - GameConsts.BirdColliderRadius));

            // Depends on _leftBound.size.x, which was set to the bird radius just above, so x
            // works out to wall x + (WallWidth + CellWidth)/2 − 1.5 radius − 1; the right bound
            // mirrors this.
            _leftBound.transform.position = new Vector3(WallsController.Instance.GetWallPosition(WallsController.ObjectId.WallLeft).x + (GameConsts.WallWidth + GameConsts.CellWidth) / 2.0f - GameConsts.BirdColliderRadius - _leftBound.size.x - 1.0f + GameConsts.BirdColliderRadius / 2f, 0);
            _rightBound.transform.position = new Vector3(WallsController.Instance.GetWallPosition(WallsController.ObjectId.WallRight).x - (GameConsts.WallWidth + GameConsts.CellWidth) / 2.0f + GameConsts.BirdColliderRadius + _rightBound.size.x + 1.0f - GameConsts.BirdColliderRadius / 2f, 0);
            _topBound.transform.position = _bulletHelperTop.transform.position + Vector3.up * GameConsts.BirdColliderRadius;
            // Bottom bound sits 6.5 bird radii above the nest; the coroutine repeats this offset.
            _bottomBound.transform.position = _gameNestObject.transform.position + Vector3.up * GameConsts.BirdColliderRadius * 6.5f;

            // For example, a 1024-pixel-high screen gives 39, so the player scale factor is 1/39.
            // The border transforms below are multiplied by this factor.
            float heightFactor = Screen.height * 39f / 1024f;
            GameUtils.Instance.SetPlayerScaleFactor(1.0f / heightFactor);

            // Borders are sized and shown only when there is a positive border width.
            if (GameUtils.Instance.GetBorderWidth() > 0)
            {
                _leftBorder.transform.parent.gameObject.gameObject.SetActive(true);
                // Scale is half the border width by half the screen height, converted by the
                // player scale factor.
                _leftBorder.transform.localScale = new Vector3(GameUtils.Instance.GetBorderWidth() / 2, GameUtils.Instance.GetScreenHeight() / 2)
                    * GameUtils.Instance.GetPlayerScaleFactor();
                _rightBorder.transform.localScale = new Vector3(GameUtils.Instance.GetBorderWidth() / 2, GameUtils.Instance.GetScreenHeight() / 2)
                    * GameUtils.Instance.GetPlayerScaleFactor();
                _leftBorderEdge.transform.localScale = new Vector3(1, GameUtils.Instance.GetScreenHeight() / 2)
                    * GameUtils.Instance.GetPlayerScaleFactor();
                _rightBorderEdge.transform.localScale = _leftBorderEdge.transform.localScale;
                // Centres each border inside its strip, e.g. target width 1024 and border 128 give
                // (-1024 + 128)/2 = -448 before scaling; z 0.5 puts it behind.
                _leftBorder.transform.position = new Vector3((-1 * GameUtils.Instance.ScreenCamera.GetComponent<tk2dCamera>().TargetResolution.x +
                    GameUtils.Instance.GetBorderWidth()) / 2, 0, 0) * GameUtils.Instance.GetPlayerScaleFactor() + new Vector3(0, 0, 0.5f);
                _rightBorder.transform.position = new Vector3((GameUtils.Instance.ScreenCamera.GetComponent<tk2dCamera>().TargetResolution.x -
                    GameUtils.Instance.GetBorderWidth()) / 2, 0, 0) * GameUtils.Instance.GetPlayerScaleFactor() + new Vector3(0, 0, 0.5f);
                // Edges sit at the inner side of each border, e.g. -512 + 128 = -384 before
                // scaling.
                _leftBorderEdge.transform.position = new Vector3(-.5f * GameUtils.Instance.ScreenCamera.GetComponent<tk2dCamera>().TargetResolution.x
                    + GameUtils.Instance.GetBorderWidth(), 0, 0) * GameUtils.Instance.GetPlayerScaleFactor();
                _rightBorderEdge.transform.position = new Vector3(.5f * GameUtils.Instance.ScreenCamera.GetComponent<tk2dCamera>().TargetResolution.x
                    - GameUtils.Instance.GetBorderWidth(), 0, 0) * GameUtils.Instance.GetPlayerScaleFactor();
                _leftBorder.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.2f);
                _rightBorder.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.2f);
                _leftBorderEdge.GetComponent<tk2dSprite>().color = new Color(0.97f, 0.92f, 0.64f, 0.4f);
                _rightBorderEdge.GetComponent<tk2dSprite>().color = new Color(0.97f, 0.92f, 0.64f, 0.4f);

            }
            // Ceiling collider spans the full screen width at wall thickness.
            _ceiling.GetComponent<BoxCollider2D>().size = new Vector2(GameUtils.Instance.GetScreenWidth(), GameConsts.WallWidth);
            // boundingBox refers to _topBound, so the top bound, the bottom bound and the bullet
            // helper share one size: screen width by 1.5 bird radii.
            BoxCollider2D boundingBox = _topBound;
            size = new Vector2(GameUtils.Instance.GetScreenWidth(), GameConsts.BirdColliderRadius * 1.5f);
            _bulletHelperTop.GetComponent<BoxCollider2D>().size = size;
            _bottomBound.size = size;
            boundingBox.size = size;

            //Init board objects
            GameObjectPool.Instance.InitObjectPool();
            //Init game event manager
            GameEventManager.Instance.LevelLoadedAction += SetCeilingParent;
            // These two handlers are removed in Dispose.
            GameEventManager.Instance.LevelRestartInitAction += ResetCeilingParent;
            //Init bullet effect manager
            BulletEffectManager.Instance.InitManager();
            //Init audio
            GameAudioManager.Instance.InitManager();

            //Init top helper
            _topTrigger.Init();

            // Runs a reinit that an ad event requested while setup was still running.
            if (_needReinitLowerPart)
            {
                ReinitLowerPart();
                _needReinitLowerPart = false;
            }

            _initComplete = true;
        }

        /// <summary>
        /// Reinitializes now if setup is finished; otherwise it only sets the flag that
        /// SetGameObjectPositions checks at its end.
        /// </summary>
        private void ScheduleReinitLowerPart()
        {
            if (_initComplete)
            {
                ReinitLowerPart();
            }
            else
            {
                _needReinitLowerPart = true;
            }

        }

        private void SetGameBoardPosition()
        {
            //Setting board
            GameBoardManager.Instance.SetGameBoardContainer();
            // Board container origin is half a cell below the top bound, at the board's initial z.
            GameBoardManager.Instance.GetGameBoardContainer().transform.position =
                new Vector3(0, GameUtils.Instance.GetTopBound() - GameConsts.CellWidth / 2f, GameConsts.GameBoardInitialZ);
        }

        public void ReinitLowerPart()
        {
            // Runs as a coroutine on this component, so the object must be active for it to start.
            StartCoroutine(ReinitLowerPartCoroutine());
        }

        private IEnumerator ReinitLowerPartCoroutine()
        {
            // The bottom bound is measured at the end of the current frame, not when the event
            // arrives.
            yield return new WaitForEndOfFrame();
            int currentOffset = GameUtils.Instance.GetBottomBound();
            GameUtils.Instance.RecalculateBottomOffset();
            // The nest, the bottom bound and their dependent values move only if recalculation
            // changed the bottom bound.
            if (currentOffset != GameUtils.Instance.GetBottomBound())
            {
                _gameNestObject.transform.position = new Vector3(0, GameUtils.Instance.GetBottomBound() + GameConsts.NestYPosition, 40);
                _bottomBound.transform.position = _gameNestObject.transform.position + Vector3.up * GameConsts.BirdColliderRadius * 6.5f;

                // update some dependant values
                GameUtils.Instance.ResetLaunchHeightRect();
                GameNestController.Instance.ResetBulletPosition(false);
            }
        }

        private void SetCeilingParent()
        {
            // Top sight helper spans from the left bound to the right bound, is one unit high and
            // sits at the top bound.
            _sightHelperTop.GetComponent<BoxCollider2D>().size = new Vector2(GameUtils.Instance.GetRightBound() - GameUtils.Instance.GetLeftBound(), 1);
            _sightHelperTop.transform.position = new Vector3(0, GameUtils.Instance.GetTopBound());

            // In Normal levels the ceiling becomes a child of the board container and moves with
            // it. The top bound group is hidden and the bullet helper is used instead. Rotate
            // levels do the reverse, and any other level type leaves everything as it is.
            if (LevelController.Instance.CurrentLevel.Type == Model.Level.LevelType.Normal)
            {
                _ceiling.transform.parent = GameBoardManager.Instance.GetGameBoardContainer().transform;
                _ceiling.transform.localPosition = new Vector3(0, (GameConsts.CellWidth + GameConsts.WallWidth) / 2.0f, 0);
                _topBound.transform.parent.gameObject.SetActive(false);
                _bulletHelperTop.SetActive(true);

                // Turning the collider off and on re-registers it with 2D physics at its new
                // parent and position.
                _ceiling.GetComponent<Collider2D>().enabled = false;
                _ceiling.GetComponent<Collider2D>().enabled = true;
            }
            else if (LevelController.Instance.CurrentLevel.Type == Model.Level.LevelType.Rotate)
            {
                _ceiling.transform.parent = _gameBoardObject.transform;
                // In Rotate levels the ceiling stays at the top bound plus half a wall, under the
                // static board object.
                _ceiling.transform.localPosition = new Vector3(0, GameUtils.Instance.GetTopBound() + GameConsts.WallWidth / 2.0f, 0);
                _topBound.transform.parent.gameObject.SetActive(true);
                _bulletHelperTop.SetActive(false);

                _ceiling.GetComponent<Collider2D>().enabled = false;
                _ceiling.GetComponent<Collider2D>().enabled = true;
                // Rotate levels lower the top sight helper by one bird radius.
                _sightHelperTop.transform.position -= new Vector3(0, GameConsts.BirdColliderRadius);
            }
        }

        private void ResetCeilingParent()
        {
            // On restart the board container is put back to its start position first; in Normal
            // levels the ceiling is detached from it again.
            SetGameBoardPosition();
            if (LevelController.Instance.CurrentLevel.Type == Model.Level.LevelType.Normal)
            {
                _ceiling.transform.parent = _gameBoardObject.transform;
            }
        }

        /// <summary>
        /// Each singleton is checked for null before its handlers are removed, and base disposal
        /// runs last.
        /// </summary>
        public override void Dispose()
        {
            if (GameEventManager.Instance != null)
            {
                GameEventManager.Instance.LevelLoadedAction -= SetCeilingParent;
                GameEventManager.Instance.LevelRestartInitAction -= ResetCeilingParent;
            }

            if (ADController.Instance != null)
            {
                ADController.Instance.AdInitCompleted -= ScheduleReinitLowerPart;
                ADController.Instance.AdDisabled -= ReinitLowerPart;
                ADController.Instance.AdBannerInitied -= ScheduleReinitLowerPart;
            }
            base.Dispose();
        }

        public void TestLog()
        {
            // Moves the left border's transform scale onto its sprite's scale and resets the
            // transform to one; then reloads the right border's shader by looking up its own name.
            Vector3 rescaler = _leftBorder.transform.localScale;
            _leftBorder.transform.localScale = Vector3.one;
            _leftBorder.GetComponent<tk2dSprite>().scale = rescaler;
            _rightBorder.GetComponent<Renderer>().material.shader = Shader.Find(_rightBorder.GetComponent<Renderer>().material.shader.name);
        }
    }
}
