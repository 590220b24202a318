// Stand-in for 2D Toolkit's tk2dTextMesh: holds its text, colour, scale and sorting order; draws nothing.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField]
    private string _text = string.Empty;

    [SerializeField]
    private Color _color = Color.white;

    [SerializeField]
    private Vector3 _scale = Vector3.one;

    [SerializeField]
    private int _sortingOrder;

    public string text
    {
        get { return _text; }
        set { _text = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public int SortingOrder
    {
        get { return _sortingOrder; }
        set { _sortingOrder = value; }
    }

    /// <summary>
    /// Rebuilds the text mesh in 2D Toolkit; nothing to build here.
    /// </summary>
    public void Commit()
    {
    }
}
