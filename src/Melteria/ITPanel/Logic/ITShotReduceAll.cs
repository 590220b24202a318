/*
 * A debug button, available only while a game board manager exists, that removes all remaining
 * shots by passing the negated current count to the board's test hook.
 */
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITShotReduceAll : ITButton
    {
        public ITShotReduceAll(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return Singleton<GameBoardManager>.Exist; }
        }

        int CurCountShot
        {
            get { return Singleton<ShotCounter>.Instance.GetCounter(); }
        }

        protected override void OnClick()
        {
            // Example: with 7 shots left it calls TestShotReduce(-7); a count of 0 or less makes
            // no call.
            if(CurCountShot > 0)
			    Singleton<GameBoardManager>.Instance.TestShotReduce(-CurCountShot);
        }
    }
}
