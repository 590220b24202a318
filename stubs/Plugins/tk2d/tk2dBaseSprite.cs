// Stand-in for 2D Toolkit's sprite components (tk2dBaseSprite, tk2dSprite, tk2dTiledSprite): they hold the sprite, colour, scale and sorting order; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteCollectionData collection;

    [SerializeField]
    protected Color _color = Color.white;

    [SerializeField]
    protected Vector3 _scale = Vector3.one;

    [SerializeField]
    protected int _spriteId;

    [SerializeField]
    private int _sortingOrder;

    /// <summary>
    /// The sprite set by name while there is no collection.
    /// </summary>
    private tk2dSpriteDefinition _looseSprite;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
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

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return collection != null ? collection.GetDefinition(_spriteId) : _looseSprite; }
    }

    public bool SetSprite(int newSpriteId)
    {
        return SetSprite(collection, newSpriteId);
    }

    public bool SetSprite(string spriteName)
    {
        return SetSprite(collection, spriteName);
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
        _looseSprite = null;
        return true;
    }

    /// <summary>
    /// Logs an error and keeps the current sprite for a name the collection does not have.
    /// </summary>
    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        if (newCollection == null)
        {
            collection = null;
            _spriteId = 0;
            _looseSprite = new tk2dSpriteDefinition { name = spriteName };
            return true;
        }

        int spriteId = newCollection.GetSpriteIdByName(spriteName, -1);
        if (spriteId < 0)
        {
            Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
            return false;
        }

        return SetSprite(newCollection, spriteId);
    }

    /// <summary>
    /// Rebuilds the mesh in 2D Toolkit; nothing to build here.
    /// </summary>
    public void Build()
    {
    }

    /// <summary>
    /// Sizes the sprite to its pixel size in 2D Toolkit; the stand-in has no pixel sizes.
    /// </summary>
    public void MakePixelPerfect()
    {
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTiledSprite : tk2dBaseSprite
{
}
