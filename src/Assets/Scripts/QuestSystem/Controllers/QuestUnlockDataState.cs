/*
 * Serializable container for the list of quest IDs that have started.
 */
using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class QuestUnlockDataState
    {
        public List<string> QuestStartedOrPassedList;
    }
}
