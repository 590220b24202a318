namespace Assets.Scripts.EventNotificationSystem.EventMessage
{
    /// <summary>
    ///     Class SceneLoadStartMessage.
    /// </summary>
    public class SceneLoadStartMessage : EventMessageBase
    {
        /// <summary>
        ///     The scene name
        /// </summary>
        public string SceneName;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SceneLoadStartMessage" /> class.
        /// </summary>
        /// <param name="sceneName">Name of the scene.</param>
        public SceneLoadStartMessage(string sceneName)
        {
            // Sent before the load, with the scene name only.
            this.SceneName = sceneName;
        }
    }
}
