/*
 * A debug button, available only while a game board manager exists, that triggers the board's test
 * win and then hides the panel.
 */
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITGameWin : ITButton
    {
        public ITGameWin(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return Singleton<GameBoardManager>.Exist; }
        }

        protected override void OnClick()
        {
            Singleton<GameBoardManager>.Instance.TestWin();
            HideGroupView();
        }
    }
}
