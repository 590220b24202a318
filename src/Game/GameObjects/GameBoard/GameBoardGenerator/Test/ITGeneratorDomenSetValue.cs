/*
 * Float test-panel field for the generator's domen size, shown only while MixColors is on. The
 * value is shown with the invariant culture, and input is clamped to at least 1.
 */
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using System.Globalization;
using Melteria.ITPanel.Logic;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public class ITGeneratorDomenSetValue : ITSetValue
    {
		private bool _isAvaliable = true;

        public ITGeneratorDomenSetValue(string label)
        {
            Label = label;
        }

        protected override string ResetValue
        {
            get
            {
				// Reading this property also restores the default size of 4 in
				// GeneratorTestParams.
				GeneratorTestParams.DomenSize = ITGeneratorTestConsts.DEFAULT_DOMEN_SIZE;
                return GeneratorTestParams.DomenSize.ToString(CultureInfo.InvariantCulture);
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
			SetValue(GeneratorTestParams.DomenSize.ToString(CultureInfo.InvariantCulture));
		}

        protected override UIInput.Validation InputMode { get { return UIInput.Validation.Float; } }

        protected override void OnApplyNewValue(string value)
        {
			float domenSize;
			// TryParse here uses the current culture and yields 0 on failure, which the clamp
			// raises to 1. Fractional sizes such as 2.5 pass through unchanged.
			float.TryParse(value, out domenSize);

			if(domenSize < 1)
			{
				domenSize = 1;
			}

			GeneratorTestParams.DomenSize = domenSize;
        }
    }
}
