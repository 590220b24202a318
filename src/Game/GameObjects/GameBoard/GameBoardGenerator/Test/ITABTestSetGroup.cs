/*
 * Test-panel text field, available only in the menu scene, that shows and sets an A/B group letter
 * mapped to the min-difficulty divider: a sets 1, b sets -1 and c sets 2.
 */
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public class ITABTestSetGroup : ITSetValue
    {
        public ITABTestSetGroup(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.menu; }
        }

        /// <summary>
        /// Maps the current divider back to a letter: 1 gives a, -1 gives b, and any other value
        /// gives c, so the 2 set through group c reads back as c.
        /// </summary>
        protected override string ResetValue { get { return BubbleBirds5.ABTest.ABTestController.Parametres.GetMinDifficultyDivider() == 1 ? "a" : (BubbleBirds5.ABTest.ABTestController.Parametres.GetMinDifficultyDivider() == -1 ? "b" : "c"); } }
        protected override UIInput.Validation InputMode { get { return UIInput.Validation.None; } }

        protected override void OnApplyNewValue(string value)
        {
            // Input is lowercased, so "A" is accepted. Any other text marks the field as incorrect
            // and changes nothing.
            var val = value.ToLower();
            if (val == "a" || val == "b" || val == "c")
            {
                ApplyABGroup(val);
            }
            else
            {
                SetStateCorrectValue(false);
            }
        }

        private void ApplyABGroup(string group)
        {
            Debug.LogFormat("Group set to {0}", group);

            if (group == "a")
            {
                BubbleBirds5.ABTest.ABTestController.Parametres.SetTestMinDifficultyDivider(1);
            }
            else if (group == "b")
            {
                BubbleBirds5.ABTest.ABTestController.Parametres.SetTestMinDifficultyDivider(-1);
            }
            else
            {
                BubbleBirds5.ABTest.ABTestController.Parametres.SetTestMinDifficultyDivider(2);
            }
        }
    }
}
