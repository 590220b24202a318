using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;

namespace Assets.Scripts.TutorialSystem.Factory
{
    /// <summary>
    /// Builds the tutorial manager and the controllers it runs on, so callers depend only on the
    /// interfaces.
    /// </summary>
    public static class TutorialFactory
    {
        public static class Controllers
        {
            public static ITutorialManager CreateManager()
            {
                return TutorialManager.Create();
            }

            public static ITutorialCommandController CreateTutorialCommandController()
            {
                return TutorialCommandController.Create();
            }

            public static ITutorialController CreateController(ITutorialCommandProvider commandProvider)
            {
                return TutorialController.Create(commandProvider);
            }
        }
    }
}
