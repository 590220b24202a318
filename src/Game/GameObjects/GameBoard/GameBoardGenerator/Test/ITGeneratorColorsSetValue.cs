/*
 * Integer test-panel field for the generator color count, shown only while MixColors is on. It
 * loads the current count when shown and clamps input to between 1 and the number of test colors.
 */
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public class ITGeneratorColorsSetValue : ITSetValue
    {
		private bool _isAvaliable = true;

        public ITGeneratorColorsSetValue(string label)
        {
            Label = label;
        }

        protected override string ResetValue
        {
            get
            {
				// Reading this property also restores the default count in GeneratorTestParams
				// before returning it.
				GeneratorTestParams.ColorsCount = ITGeneratorTestConsts.DEFAULT_COLORS_COUNT;
                return GeneratorTestParams.ColorsCount.ToString();
            }
        }

        public override bool IsAvaliable
        {
			get
			{
				return GeneratorTestParams.MixColors;
			}
		}

		public override void OnShow()
		{
			SetValue(GeneratorTestParams.ColorsCount.ToString());
		}

        protected override UIInput.Validation InputMode { get { return UIInput.Validation.Integer; } }

        protected override void OnApplyNewValue(string value)
        {
			int colors = ITGeneratorTestConsts.DEFAULT_COLORS_COUNT;
			// TryParse sets colors to 0 on failure, overwriting the default, so non-numeric input
			// ends up as 1. An input of 9 becomes 6, the length of ITGeneratorTestConsts.Colors.
			int.TryParse(value, out colors);

			if(colors < 1)
			{
				colors = 1;
			}
			else
			if(colors > ITGeneratorTestConsts.Colors.Length)
			{
				colors = ITGeneratorTestConsts.Colors.Length;
			}

			GeneratorTestParams.ColorsCount = colors;
        }
    }
}
