/*
 * Options for opening the challenges popup: the tab to show, a location string and a flag for
 * centering on completed challenges.
 */
using CalveVel.View.Popups;

namespace BubbleBirds5.Challenges.UI
{
    public class ChallengesPopupParams : PopupParameters
    {
        public enum OpenTab
        {
            none,
            active,
            completed
        }

        public bool needCenterOnCompleted;

        public string location;

        public OpenTab needOpenTab;
    }
}
