namespace Assets.Scripts.View.Window
{
    public class DefaultWindowParam
    {
        public bool isCustomAnim;
        public bool needHidePreviewWindow;
        public bool showWithAnim = true;

        /// <summary>
        /// Defines a position in the queue of showing popups.
        /// By default no queue or value -1000.
        /// </summary>
        public int showOrder = -1000;
        public bool hideWithAnim = true;
    }
}
