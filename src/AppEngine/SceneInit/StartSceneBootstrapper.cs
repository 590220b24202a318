/*
 * The start-scene bootstrapper adds nothing and keeps the base forwarding to its initializer.
 */
namespace AppEngine.SceneInit
{
    public sealed class StartSceneBootstrapper : LocalBootstrapperBase
    {
    }
}
