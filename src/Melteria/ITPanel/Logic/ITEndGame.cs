/*
 * A debug button, available only while a game board manager exists, that reports a set number of
 * round-end events with a fixed win or loss outcome and the Animal goal type.
 */
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Model.Level;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public class ITEndGame : ITButton
    {
        int _number = 0;
        bool _isWin = false;

        public ITEndGame(string label,bool isWin, int number)
        {
            // label is a format string; for example "Win x{0}" with number 3 becomes "Win x3".
            Label = string.Format(label, number);
            _isWin = isWin;
            _number = number;
        }

        public override bool IsAvaliable
        {
            get { return Singleton<GameBoardManager>.Exist; }
        }


        protected override void OnClick()
        {
            // A zero or negative _number reports nothing.
            for(int i = 0;i < _number;i++)
            {
                EndRoundGame e = new EndRoundGame();
                e.isWin = _isWin;
                e.type = LevelGoal.Animal;
                GEvents.Report(e);
            }
        }

    }
}
