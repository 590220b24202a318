/*
 * A debug value field, available only in the menu scene, that sets how many levels are open. It
 * suggests a reset value from the last level progress. On valid integer input it rewrites
 * progress, saves the profile locally, reports a ConnectToFacebook event and signals a profile
 * change behind a loading screen.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;

namespace Melteria.ITPanel.Logic
{
	public class ITOpenLevel : ITSetValue
	{
		public ITOpenLevel(string label)
		{
			Label = label;
		}

		public override bool IsAvaliable
		{
			get { return PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.menu; }
		}

		protected override string ResetValue
		{
			get
			{
				ILevelProgress progress =
					PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();

				if (progress != null)
				{
					// With no stars, the level before it is used, floored at 0. Level 12 with 0
					// stars gives 11, level 12 with 2 stars gives 12, and level 0 with 0 stars
					// gives 0.
					var levelNumber = progress.Stars <= 0 ? System.Math.Max(progress.LevelNumber - 1, 0) : progress.LevelNumber;
					
					return levelNumber.ToString();
				}

				// With no progress at all, the suggestion is 0.
				return 0.ToString();
			}
		}

		protected override UIInput.Validation InputMode
		{
			get { return UIInput.Validation.Integer; }
		}

		protected override void OnApplyNewValue(string value)
		{
			int val = 0;
			if (int.TryParse(value, out val))
			{
				SetStateCorrectValue(true);

				// Show and Hide take the same two string arguments, which pairs the loading screen
				// calls.
				PermanentSingleton<LoadingController>.Instance.Show("ITOpenLevel", "OnApplyNewValue", true);

				PermanentSingleton<ProfileController>.Instance.Current.GetProgress().Test_SetOpenLevels(val);
				PermanentSingleton<ProfileController>.Instance.SaveProfileLocally();

				ConnectToFacebook e = new ConnectToFacebook();
				e.sender = this;
				GEvents.Report(e);

				PermanentSingleton<ProfileController>.Instance.Test_SendProfileChanged();
				
				PermanentSingleton<LoadingController>.Instance.Hide("ITOpenLevel", "OnApplyNewValue");

			}
			else
			{
				// Non-integer input only marks the field invalid; nothing else changes.
				SetStateCorrectValue(false);
			}
		}
	}
}
