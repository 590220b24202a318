using CalveVel.Application;

namespace Assets.Scripts.EventNotificationSystem.EventMessage
{
    /// <summary>
    ///     Class SceneLoadCompleteMessage.
    /// </summary>
    public class SceneLoadCompleteMessage : EventMessageBase
    {
        /// <summary>
        ///     The scene name
        /// </summary>
        public string SceneName;

        /// <summary>
        ///     The scene type
        /// </summary>
        public TypeScenes SceneType;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SceneLoadCompleteMessage" /> class.
        /// </summary>
        /// <param name="sceneName">Name of the scene.</param>
        /// <param name="sceneType">Type of the scene.</param>
        public SceneLoadCompleteMessage(string sceneName, TypeScenes sceneType)
        {
            // Carries the name and the type of the scene that finished loading, so listeners can
            // react to a given kind of scene.
            this.SceneName = sceneName;
            this.SceneType = sceneType;
        }
    }
}
