using AppEngine.SceneInitializer;

namespace AppEngine.SceneInit.InitScene
{
	/// <summary>
	/// Initializer of the Init scene: the scene's InitializeManager runs the boot itself from its
	/// Awake, so nothing is left for this one to start.
	/// </summary>
	public sealed class InitSceneInitializer : SceneInitializerBase
	{
		public override void Init()
		{ }
	}
}
