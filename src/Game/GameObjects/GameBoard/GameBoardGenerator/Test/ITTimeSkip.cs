/*
 * Menu-only test-panel button that sets the difficulty modifier's test date to exactly seven days
 * before the current local time, then logs that the generator timer was updated.
 */
using System;
using UnityEngine;
using Game.GameObjects.GameBoard.GameBoardBuilder;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public class ITTimeSkip : ITButton
    {
        public ITTimeSkip(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
			get { return PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.menu; }
		}

        protected override void OnClick()
        {
			PermanentSingleton<GameDifficultyModifier>.Instance.TestSetDate(DateTime.Now.AddDays(-7));
            Debug.Log("Generator timer updated");
        }
    }
}
