/*
 * Fade directions: FadeIn is 0 and FadeOut is 1.
 */
namespace Assets.Scripts.TutorialSystem.View
{
    public enum FadeAnimationType
    {
        FadeIn = 0,
        FadeOut = 1
    }
}
