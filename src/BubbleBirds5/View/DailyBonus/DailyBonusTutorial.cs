/*
 * Shows a tutorial hint and hides it again four seconds later through a delayed call to HideHelp;
 * Hide turns it off at once.
 */
using UnityEngine;

namespace BubbleBirds5.View.DailyBonus
{
    public class DailyBonusTutorial : MonoBehaviour
    {
        //-----------------------------------------------------------------------------
        public void Show()
        {
            NGUITools.SetActive(gameObject, true);
			
			// The method is named by a string, so renaming HideHelp would stop the delayed hide.
			Invoke("HideHelp", 4f);
        }

        //-----------------------------------------------------------------------------
        public void Hide()
        {
            NGUITools.SetActive(gameObject, false);
        }

		//-----------------------------------------------------------------------------
		private void HideHelp()
		{
			NGUITools.SetActive(gameObject, false);
		}
    }
}
