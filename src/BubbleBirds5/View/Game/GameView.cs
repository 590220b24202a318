/*
 * Holds the top and bottom game bars and reports how much vertical space each takes, adding the
 * FixedUIRect margins when one is assigned. Start passes the boss health manager to the top bar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleBirds5.View.Game
{
	public class GameView : MonoBehaviour
	{
		[SerializeField]
		private GameTopView _gameTopView;

		public GameTopView GameTopView
		{
			get
			{
				return _gameTopView;
			}
		}
        
		[SerializeField]
		private GameBottomView _gameBottomView;

		public GameBottomView GameBottomView
		{
			get
			{
				return _gameBottomView;
			}
		}

        [SerializeField]
        private FixedUIRect _fixedRect;

        [SerializeField]
        private BossHealthManager _bossHealthManager;

        private void Start()
        {
            _gameTopView.Init(_bossHealthManager);
        }

        public float GetBottomOffset()
        {
            var extraHeight = 0f;
            // Without a FixedUIRect the extra margin is 0. For example, a bottom bar of 120 plus a
            // rect offset of 30 returns 150.
            if (_fixedRect != null)
            {
                extraHeight = _fixedRect.OffsetBottom;
            }
            return GameBottomView.GetBottomOffset() + extraHeight;
        }

	    public float GetTopOffset()
	    {
            var extraHeight = 0f;
            if (_fixedRect != null)
            {
                extraHeight = _fixedRect.OffsetTop;
            }
            return GameTopView.GetTopOffset() + extraHeight;
        }
    }
}
