/*
 * Places two box-collider walls just outside the left and right screen edges and keeps them at
 * least the full screen height. They grow when the board starts moving and shrink only after the
 * move completes. InitWallsController must run once to set the first height, subscribe to board
 * moves and mark the left wall's trigger as the left side.
 */
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class WallsController : Singleton<WallsController>
    {
        public enum ObjectId
        {
            WallLeft,
            WallRight
        }

        [SerializeField] private BoxCollider2D _wallLeft;
        [SerializeField] private BoxCollider2D _wallRight;
        [SerializeField] private Transform _pointAttachEndLine;

        public Transform PointAttachEndLine
        {
            get { return _pointAttachEndLine; }
        }

        private float _newHeight;

        public void InitWallsController()
        {
            SetWallHeight(GameUtils.Instance.GetFullScreenHeight());

            GameEventManager.Instance.GameBoardMoveStart += BoardMoiveStart;
            GameEventManager.Instance.GameBoardMoveComplete += BoardMoiveStop;

            _wallLeft.gameObject.GetComponent<WallTrigger>().SetSide(true);
        }

        public void SetWallHeight(float newHeight)
        {
            if (newHeight < GameUtils.Instance.GetFullScreenHeight())
            {
                newHeight = GameUtils.Instance.GetFullScreenHeight();
            }
            // Both walls get the same size. An x of plus or minus (screen width + wall width) / 2
            // puts each inner edge at the screen edge, and y moves the centre up by half the extra
            // height: a height of 1400 against a full screen height of 1000 puts the centre at y
            // 200.
            _wallLeft.size = _wallRight.size = new Vector2(GameConsts.WallWidth, newHeight);
            _wallLeft.transform.position = new Vector3(-(GameUtils.Instance.GetScreenWidth() + GameConsts.WallWidth) / 2,
                (newHeight - GameUtils.Instance.GetFullScreenHeight()) / 2, 0f);
            _wallRight.transform.position = new Vector3((GameUtils.Instance.GetScreenWidth() + GameConsts.WallWidth) / 2,
                (newHeight - GameUtils.Instance.GetFullScreenHeight()) / 2, 0f);
        }

        public Vector2 GetWallSize(ObjectId wallIndex)
        {
            // Values outside the two enum members return Vector2.zero, as does GetWallPosition.
            switch (wallIndex)
            {
                case ObjectId.WallLeft:
                    return _wallLeft.size;
                case ObjectId.WallRight:
                    return _wallRight.size;
                default:
                    return Vector2.zero;
            }
        }

        public Vector2 GetWallPosition(ObjectId wallIndex)
        {
            switch (wallIndex)
            {
                case ObjectId.WallLeft:
                    return _wallLeft.transform.position;
                case ObjectId.WallRight:
                    return _wallRight.transform.position;
                default:
                    return Vector2.zero;
            }
        }

        private void BoardMoiveStart(float newPosition)
        {
            // Taller targets are applied at once. Shorter ones wait in _newHeight until
            // BoardMoiveStop applies them, so the walls never shrink during a move.
            _newHeight = newPosition +
                         GameConsts.WallWidth + GameUtils.Instance.GetFullScreenHeight() / 2;
            if (_newHeight > _wallLeft.size.y)
                SetWallHeight(_newHeight);
        }

        private void BoardMoiveStop(float newPosition)
        {
            if (_newHeight < _wallLeft.size.y)
                SetWallHeight(_newHeight);
        }

        public override void Dispose()
        {
            if (GameEventManager.Exist)
            {
                GameEventManager.Instance.GameBoardMoveStart -= BoardMoiveStart;
                GameEventManager.Instance.GameBoardMoveComplete -= BoardMoiveStop;
            }
            base.Dispose();
        }
    }
}
