/*
 * Holds the chest ID list that QuestChestKeeperController saves as JSON and loads back; the
 * constructor keeps the given list itself.
 */
using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class QuestChestKeeperState
    {
        public List<string> ChestIDList;

        public QuestChestKeeperState(List<string> chestIDList)
        {
            ChestIDList = chestIDList;
        }
    }
}
