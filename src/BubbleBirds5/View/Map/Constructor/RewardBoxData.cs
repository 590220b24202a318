/*
 * Component that exposes a quest number and quest ID, both set in the inspector, as read-only
 * strings.
 */
using UnityEngine;

namespace BubbleBirds5.View.Map.Constructor
{
    public class RewardBoxData : MonoBehaviour
    {
        [SerializeField]
        private string _questNumber;

        [SerializeField]
        private string _questID;

        public string QuestNumber
        {
            get
            {
                return _questNumber;
            }
        }

        public string QuestID
        {
            get
            {
                return _questID;
            }
        }
    }
}
