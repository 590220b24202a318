/*
 * Test-panel button, available only in the game scene, that calls TestRestart on the game view
 * controller.
 */
using UnityEngine;
using BubbleBirds5.Controller.Game;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public class ITGeneratorLvlReset : ITButton
    {
        public ITGeneratorLvlReset(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
			get { return PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.game; }
		}

		public override void OnShow()
		{
		    base.OnShow();
		}

        protected override void OnClick()
        {
            Singleton<GameViewController>.Instance.TestRestart();
        }

    }
}
