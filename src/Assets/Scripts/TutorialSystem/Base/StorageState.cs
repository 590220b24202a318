/*
 * Plain data record of tutorial progress that TutorialManager fills to save and reads back on
 * load: finished names, pending queue, manager state and the running tutorial's state.
 */
using System.Collections.Generic;
using Assets.Scripts.TutorialSystem.StaticData;

namespace Assets.Scripts.TutorialSystem.Base
{
    public class StorageState
    {
        #region fields

        public List<string> CompletedTutorials;
        public List<string> TutorialQueue;
        public TutorialState TutorialState;
        public ManagerState ManagerState;

        #endregion
    }
}
