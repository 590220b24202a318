/*
 * Test-panel checkbox that mirrors GeneratorTestParams.MixColors. A real change also refreshes the
 * current panel group, because the color-count and domen-size fields are shown only while
 * MixColors is on.
 */
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public sealed class ITCheckboxMixColors : ITCheckbox
    {
        public ITCheckboxMixColors(string label)
        {
			Label = label;
        }

        public override bool IsAvaliable { get { return true; } }

        protected override bool InitValue { get { return MixColors; } }

		private bool MixColors
		{
			get
			{
				return GeneratorTestParams.MixColors;
			}
			set
			{
				// When the value is unchanged, the refresh is skipped.
				if(GeneratorTestParams.MixColors != value)
				{
					GeneratorTestParams.MixColors = value;
					Singleton<ITPanelController>.Instance.UpdateCurrentGroup();
				}
			}
		}

        protected override void OnChangeValue(bool val)
        {
			MixColors = val;
        }
    }
}
