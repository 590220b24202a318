using System.Collections.Generic;

namespace Assets.Scripts.TutorialSystem.StaticData
{
    /// <summary>
    /// One tutorial as read from Resources/TutorialStaticData/&lt;Name&gt;.json.
    /// </summary>
    public class TutorialStaticData
    {
        public string Name;
        public string ID;
        /// <summary>
        /// Number of the tutorial sent with the analytics start message.
        /// </summary>
        public int SerialIndex;
        public List<SingleStepStaticData> TutorialSteps = new List<SingleStepStaticData>();
    }
}
