/*
 * A debug button, available only while a game board manager exists, that changes the shot counter
 * by a fixed amount through the board's test hook and shows the current count in its label. The
 * label follows the counter through the game event manager's update action, which is subscribed in
 * Init and removed in Dispose.
 */
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITShotReduce : ITButton
    {
        string _btnName = string.Empty;
        int _number = -1;

        public ITShotReduce(string label, int number)
        {
            _btnName = label;
            _number = number;
        }

        public override bool IsAvaliable
        {
            get { return Singleton<GameBoardManager>.Exist; }
        }

        int CurCountShot
        {
            get { return Singleton<ShotCounter>.Instance.GetCounter(); }
        }

        public override void Init(IITView view)
        {
            Singleton<GameEventManager>.Instance.ShotCounterUpdatedAction += SetCountShot;
            base.Init(view);
        }

        public override void Dispose()
        {
            Singleton<GameEventManager>.Instance.ShotCounterUpdatedAction -= SetCountShot;
            base.Dispose();
        }

        public override void OnShow()
        {
            SetCountShot(CurCountShot);
            base.OnShow();
        }


        protected override void OnClick()
        {
            Singleton<GameBoardManager>.Instance.TestShotReduce(_number);
            // The counter is read again after the change, so the label is current even without an
            // update event.
            SetCountShot(CurCountShot);
        }

        void SetCountShot(int val)
        {
            // Example: caption "Shots", counter 12 and amount -3 give "Shots (12) -3".
            Label = string.Format("{0} ({1}) {2}", _btnName, val, _number);
            _view.SetLabel(Label);
        }
    }
}
