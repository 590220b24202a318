/*
 * Holds the map's centring state. SetSelectedLocationData stores a level index and resolves it to
 * a level ID through the current profile's progress, SetDefaultLocationData resets everything, and
 * CurrentLevelNumber is set separately.
 */
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Controller.Map
{
    public class MapController : PermanentSingleton<MapController>
    {
        private int _levelIndexEnd = -1;
        public int LevelIndexEnd
        {
            get
            {
                return _levelIndexEnd;
            }
        }

        public bool IsNeedToCenterOnLevel
        {
            get
            {
                // An index of 0 counts as no centring, even though SetSelectedLocationData stores
                // it.
                return _levelIndexEnd > 0;
            }
        }

        public string CenteredLevelID { get; private set; }

        public int CurrentLevelNumber { get; private set; }

        #region public members
        public void SetSelectedLocationData(int levelIndexEnd)
        {
            _levelIndexEnd = levelIndexEnd;
            var profileData = PermanentSingleton<ProfileController>.Instance.Current;
            var progressCompomentData = profileData.GetProgress();
            var progress = progressCompomentData.GetLevelProgress(levelIndexEnd);
            // With no progress entry the ID becomes empty, but the index stays set, so
            // IsNeedToCenterOnLevel can still be true.
            if(progress == null)
            {
                CenteredLevelID = string.Empty;
                return;
            }
            CenteredLevelID = progress.LevelID;
        }

        public void SetDefaultLocationData()
        {
            _levelIndexEnd = -1;
            CenteredLevelID = string.Empty;
            // CurrentLevelNumber starts at 0 on a new instance, but a reset sets it to -1.
            CurrentLevelNumber = -1;
        }

        public void SetCurrentLevelNumber(int levelNumber)
        {
            CurrentLevelNumber = levelNumber;
        }
        #endregion
    }
}
