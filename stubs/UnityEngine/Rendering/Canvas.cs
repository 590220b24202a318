// Stand-in for UnityEngine.Canvas: the root a UI hierarchy hangs under; it holds its sorting state and draws nothing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
    }
}
