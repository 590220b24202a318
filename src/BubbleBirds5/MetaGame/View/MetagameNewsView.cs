using BubbleBirds5.Queue;
using UnityEngine;
using CalveVel.View.Popups;

namespace BubbleBirds5.MetaGame.View
{
    /// <summary>
    /// The meta-game news popup, shown from the show queue with the state of the news.
    /// MetaGameView queues this popup under "keyQueueVDNews"; BeforeHide marks that item completed
    /// so the queue goes on.
    /// </summary>
    public class MetagameNewsView : PopupCustom
    {
        public enum StateNews
        {
            Sad
        }

        public class MetagameShowParameters : PopupParameters
        {
            public StateNews State;
        }

        [SerializeField] private UIButton _btnClose;

        private StateNews _state;

        public override void Init()
        {
            _btnClose.onClick.Add(new EventDelegate(Hide));
            base.Init();
        }

        public override void Show(PopupParameters param = null)
        {
            var parameters = param as MetagameShowParameters;
            if (parameters != null)
                _state = parameters.State;

            base.Show(param);
        }

        public override void BeforeShow()
        {
            base.BeforeShow();
            NGUITools.SetActive(gameObject, true);
        }

        public override void BeforeHide()
        {
            ShowQueueController.Instance.CompletedItem("keyQueueVDNews");
            base.BeforeHide();
        }
    }
}
