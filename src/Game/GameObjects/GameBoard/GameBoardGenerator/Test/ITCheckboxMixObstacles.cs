/*
 * Always-available test-panel checkbox that reads and writes GeneratorTestParams.MixObstacles.
 * Unlike the mix-colors checkbox, it writes on every change and never refreshes the panel group.
 */
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public sealed class ITCheckboxMixObstacles : ITCheckbox
    {
        public ITCheckboxMixObstacles(string label)
        {
			Label = label;
        }

        public override bool IsAvaliable { get { return true; } }

        protected override bool InitValue { get { return MixObstacles; } }

		private bool MixObstacles
		{
			get
			{
				return GeneratorTestParams.MixObstacles;
			}
			set
			{
				GeneratorTestParams.MixObstacles = value;
			}
		}

        protected override void OnChangeValue(bool val)
        {
			MixObstacles = val;
        }
    }
}
