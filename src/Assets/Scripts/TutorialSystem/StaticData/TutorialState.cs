namespace Assets.Scripts.TutorialSystem.StaticData
{
    /// <summary>
    /// Progress of the running tutorial, kept in the tutorial storage state.
    /// </summary>
    public class TutorialState
    {
        public string Name;
        public int Step;
        public int TotalStep;
        public bool IsPassed;

        /// <summary>
        /// A fresh state at step 0 with one total step for each step of the data.
        /// </summary>
        public static TutorialState Create(TutorialStaticData staticData)
        {
            var state = new TutorialState();
            state.Name = staticData.Name;
            state.TotalStep = staticData.TutorialSteps != null ? staticData.TutorialSteps.Count : 0;
            return state;
        }

        public static TutorialState Create(TutorialState source)
        {
            var state = new TutorialState();
            state.Name = source.Name;
            state.Step = source.Step;
            state.TotalStep = source.TotalStep;
            state.IsPassed = source.IsPassed;
            return state;
        }
    }
}
