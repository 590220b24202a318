using System.Collections.Generic;
using Assets.Scripts.TutorialSystem.Base;

namespace Assets.Scripts.TutorialSystem.StaticData
{
    /// <summary>
    /// One step of a tutorial: the commands of each phase and the listeners that end it.
    /// </summary>
    public class SingleStepStaticData
    {
        public int StepNumber;
        /// <summary>
        /// On load the step is replaced by StepToUseOnLoad, or skipped.
        /// </summary>
        public bool UseAnotherStep;
        public int StepToUseOnLoad;
        public bool SkipThisStep;
        /// <summary>
        /// Trigger awaited before a resumed step continues; empty for none.
        /// </summary>
        public string TriggerConditionIDToContinue;

        public List<AbstractCommand> OnStepEnterCommands;
        public List<AbstractCommand> OnStepRunCommands;
        public List<AbstractCommand> OnStepExitCommands;
        public List<BaseEventListener> OmStepExitConditions;
    }
}
