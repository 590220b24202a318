/*
 * Reference screen size for tutorials: 1280 wide by 2230 high.
 */
namespace Assets.Scripts.TutorialSystem.View
{
    public static class TutorialConstants
    {
        public const float SCREEN_WIDTH = 1280f;
        public const float SCREEN_HEIGHT = 2230f;
    }
}
